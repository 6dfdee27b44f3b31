/*
 * Reply to GetWarehousesRequest, carrying the warehouses that match its filter.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Warehouse.Response
{
    public class GetWarehousesResponse : ResponseBase
    {
        public WarehouseModel[] Warehouses { get; set; }
    }
}
