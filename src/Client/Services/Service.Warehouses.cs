using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Warehouse.Request;
using Common.Service.ServiceModel.Warehouse.Response;

namespace Client.Services
{
    public partial class Service
    {
        #region Warehouses

        /// <summary>
        /// The warehouses that match the filter (one page of them when the filter carries one),
        /// or null when the call fails.
        /// </summary>
        public WarehouseModel[] GetWarehouses(WarehouseFilter filter)
        {
            return post(new GetWarehousesRequest(filter))?.Warehouses;
        }

        /// <summary>
        /// Every warehouse, or null when the call fails.
        /// </summary>
        public WarehouseModel[] GetWarehouses()
        {
            return GetWarehouses(new WarehouseFilter());
        }

        /// <summary>
        /// How many warehouses match the filter; 0 when the call fails.
        /// </summary>
        public int GetWarehousesCount(WarehouseFilter filter)
        {
            return post(new GetWarehousesCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteWarehouse(WarehouseModel[] warehouses)
        {
            return post(new DeleteWarehousesRequest(warehouses)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public WarehouseModel AddOrUpdateWarehouse(WarehouseModel warehouse)
        {
            return post(new AddOrUpdateWarehouseRequest(warehouse))?.Warehouse;
        }

        #endregion Warehouses
    }
}
