using Common.Model.Filter;
using Common.Service.ServiceModel.Warehouse.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Warehouse.Request
{
    /// <summary>
    /// Asks for the warehouses that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetWarehousesRequest : IReturn<GetWarehousesResponse>
    {
        public GetWarehousesRequest(WarehouseFilter filter)
        {
            Filter = filter;
        }

        public WarehouseFilter Filter { get; set; }
    }
}
