using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.PriceGroups;

namespace Client.Services
{
    public partial class Service
    {
        #region PriceGroups

        /// <summary>
        /// The records that match the filter, or null when the call fails.
        /// </summary>
        public PriceGroupsModel[] GetPriceGroups(PriceGroupsFilter filter)
        {
            return post(new GetPriceGroupsRequest(filter))?.PriceGroups;
        }

        /// <summary>
        /// Every price group (the customers import matches them by name); an empty array when the
        /// call fails.
        /// </summary>
        public PriceGroupsModel[] GetPriceGroups()
        {
            return GetPriceGroups(new PriceGroupsFilter { All = true }) ?? System.Array.Empty<PriceGroupsModel>();
        }

        /// <summary>
        /// How many records match the filter; 0 when the call fails.
        /// </summary>
        public int GetPriceGroupsCount(PriceGroupsFilter filter)
        {
            return post(new GetPriceGroupsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeletePriceGroups(PriceGroupsModel[] priceGroups)
        {
            return post(new DeletePriceGroupsRequest(priceGroups)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public PriceGroupsModel AddOrUpdatePriceGroup(PriceGroupsModel model)
        {
            return post(new AddOrUpdatePriceGroupRequest(model))?.PriceGroupModel;
        }

        #endregion PriceGroups
    }
}
