/*
 * Reply to GetItemPluRequest, holding the items that carry that PLU on the scale.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Items
{
    public class GetItemPluResponse : ResponseBase
    {
        public ItemModel[] ItemModels { get; set; }
    }
}
