/*
 * Reply to GetItemVariantsRequest, holding the matching variant models as an array.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ItemVariants
{
    public class GetItemVariantsResponse : ResponseBase
    {
        public ItemVariantModel[] ItemVariantModels { get; set; }
    }
}
