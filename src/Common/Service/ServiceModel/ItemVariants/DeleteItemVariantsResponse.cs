/*
 * Reply to DeleteItemVariantsRequest, adding no members to ResponseBase.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ItemVariants
{
    public class DeleteItemVariantsResponse : ResponseBase
    {
    }
}
