using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.ItemVariants;

namespace Client.Services
{
    public partial class Service
    {
        #region ItemVariants

        /// <summary>
        /// The variants that match the filter (one page of them when the filter carries one), or
        /// null when the call fails.
        /// </summary>
        public GetItemVariantsResponse GetItemVariants(ItemVariantFilter filter)
        {
            return post(new GetItemVariantsRequest(filter));
        }

        /// <summary>
        /// How many variants match the filter; 0 when the call fails.
        /// </summary>
        public int GetItemVariantsCount(ItemVariantFilter filter)
        {
            return post(new GetItemVariantsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The server's answer with the variant; when the call fails, an answer with no variant.
        /// </summary>
        public GetItemVariantResponse GetItemVariant(long id)
        {
            return post(new GetItemVariantRequest(id)) ?? new GetItemVariantResponse();
        }

        /// <summary>
        /// The server's answer; when the call fails, an answer with Result false.
        /// </summary>
        public DeleteItemVariantsResponse DeleteItemVariants(ItemVariantModel[] itemVariants)
        {
            return post(new DeleteItemVariantsRequest(itemVariants)) ?? new DeleteItemVariantsResponse();
        }

        /// <summary>
        /// The server's answer with the variant as stored, or null when the save failed.
        /// </summary>
        public AddOrUpdateItemVariantResponse AddOrUpdateItemVariant(ItemVariantModel itemVariant)
        {
            return post(new AddOrUpdateItemVariantRequest(itemVariant));
        }

        #endregion ItemVariants
    }
}
