using Common.Model;
using Common.Service.ServiceModel.Warehouse.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Warehouse.Request
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateWarehouseRequest : IReturn<AddOrUpdateWarehouseResponse>
    {
        public AddOrUpdateWarehouseRequest(WarehouseModel warehouse)
        {
            Warehouse = warehouse;
        }

        public WarehouseModel Warehouse { get; set; }
    }
}
