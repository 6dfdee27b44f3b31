/*
 * Reply to GetItemVariantRequest, carrying the variant model that was found.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ItemVariants
{
    public class GetItemVariantResponse : ResponseBase
    {
        public ItemVariantModel ItemVariantModel { get; set; }
    }
}
