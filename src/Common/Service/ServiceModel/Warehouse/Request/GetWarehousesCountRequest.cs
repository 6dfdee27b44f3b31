using Common.Model.Filter;
using Common.Service.ServiceModel.Warehouse.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Warehouse.Request
{
    /// <summary>
    /// Asks how many warehouses match the filter (its page is not applied).
    /// </summary>
    public class GetWarehousesCountRequest : IReturn<GetWarehousesCountResponse>
    {
        public GetWarehousesCountRequest(WarehouseFilter filter)
        {
            Filter = filter;
        }

        public WarehouseFilter Filter { get; set; }
    }
}
