/*
 * Reply to AddOrUpdateItemVariantRequest, carrying the stored variant model back.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ItemVariants
{
    public class AddOrUpdateItemVariantResponse : ResponseBase
    {
        public ItemVariantModel ItemVariantModel { get; set; }
    }
}
