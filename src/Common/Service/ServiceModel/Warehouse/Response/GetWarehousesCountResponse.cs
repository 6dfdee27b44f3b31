/*
 * Reply to GetWarehousesCountRequest; Count holds the number of matching warehouses.
 */
namespace Common.Service.ServiceModel.Warehouse.Response
{
    public class GetWarehousesCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
