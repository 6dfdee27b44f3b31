using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemVariants
{
    /// <summary>
    /// Stores the variant with its lines: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateItemVariantRequest : IReturn<AddOrUpdateItemVariantResponse>
    {
        public AddOrUpdateItemVariantRequest(ItemVariantModel itemVariant)
        {
            ItemVariant = itemVariant;
        }

        public ItemVariantModel ItemVariant { get; set; }
    }
}
