using ServiceStack;

namespace Common.Service.ServiceModel.Orders
{
    /// <summary>
    /// Asks for the lines the server proposes to order from the supplier for the warehouse: with LoadPromo the items in the supplier promotion, with LoadMrp the items whose stock is below their reorder level; DepartmentId limits them to one department.
    /// </summary>
    public class GetPreOrderRequest : IReturn<GetPreOrderResponse>
    {
        public GetPreOrderRequest(long supplierId, long warehouseId, bool loadPromo, bool loadMrp, long? departmentId)
        {
            SupplierId = supplierId;
            WarehouseId = warehouseId;
            LoadPromo = loadPromo;
            LoadMrp = loadMrp;
            DepartmentId = departmentId;
        }

        public long SupplierId { get; set; }

        public long WarehouseId { get; set; }

        public bool LoadPromo { get; set; }

        public bool LoadMrp { get; set; }

        public long? DepartmentId { get; set; }
    }
}
