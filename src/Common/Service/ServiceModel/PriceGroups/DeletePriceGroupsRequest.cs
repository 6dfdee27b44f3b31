/*
 * Wraps the price groups to delete; the ServiceStack client reads the answer as
 * DeletePriceGroupsResponse.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.PriceGroups
{
    /// <summary>
    /// Deletes the records given.
    /// </summary>
    public class DeletePriceGroupsRequest : IReturn<DeletePriceGroupsResponse>
    {
        /// <summary>
        /// The array reference is kept as given, with no null or empty check.
        /// </summary>
        public DeletePriceGroupsRequest(PriceGroupsModel[] priceGroups)
        {
            PriceGroups = priceGroups;
        }

        public PriceGroupsModel[] PriceGroups { get; set; }
    }
}
