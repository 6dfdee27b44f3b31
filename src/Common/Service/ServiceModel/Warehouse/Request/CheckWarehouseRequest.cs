using Common.Model;
using Common.Service.ServiceModel.Warehouse.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Warehouse.Request
{
    /// <summary>
    /// Asks whether the warehouse may be stored as it is (for example that no other warehouse has
    /// its name).
    /// </summary>
    public class CheckWarehouseRequest : IReturn<CheckWarehouseResponse>
    {
        public CheckWarehouseRequest(WarehouseModel warehouse)
        {
            Warehouse = warehouse;
        }

        public WarehouseModel Warehouse { get; set; }
    }
}
