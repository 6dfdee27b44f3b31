/*
 * Adds no fields, so deleting item lists replies with ResponseBase alone.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ItemLists
{
    public class DeleteItemListsResponse : ResponseBase
    {
    }
}
