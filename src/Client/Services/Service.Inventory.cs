using System;
using Common.Model;
using Common.Service.ServiceModel.Documents;

namespace Client.Services
{
    public partial class Service
    {
        #region Inventory

        /// <summary>
        /// The items the inventory template lists; when the call fails the answer holds none.
        /// </summary>
        public GetInventaryItemsResponse GetInventaryItems()
        {
            return post(new GetInventaryItemsRequest()) ?? new GetInventaryItemsResponse { InventaryItems = Array.Empty<InventaryItems>() };
        }

        #endregion Inventory
    }
}
