/*
 * Request that deletes the variant models passed in, answered by DeleteItemVariantsResponse.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemVariants
{
    /// <summary>
    /// Deletes the variants given.
    /// </summary>
    public class DeleteItemVariantsRequest : IReturn<DeleteItemVariantsResponse>
    {
        /// <summary>
        /// The array is stored as passed, with no check for null or empty.
        /// </summary>
        public DeleteItemVariantsRequest(ItemVariantModel[] itemVariants)
        {
            ItemVariants = itemVariants;
        }

        public ItemVariantModel[] ItemVariants { get; set; }
    }
}
