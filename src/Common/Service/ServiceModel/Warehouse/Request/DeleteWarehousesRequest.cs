/*
 * Request to delete the warehouses in the array; through ServiceStack's IReturn it declares
 * DeleteWarehousesResponse, from the Response namespace, as its typed reply.
 */
using Common.Model;
using Common.Service.ServiceModel.Warehouse.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Warehouse.Request
{
    /// <summary>
    /// Deletes the warehouses given.
    /// </summary>
    public class DeleteWarehousesRequest : IReturn<DeleteWarehousesResponse>
    {
        public DeleteWarehousesRequest(WarehouseModel[] warehouses)
        {
            Warehouses = warehouses;
        }

        public WarehouseModel[] Warehouses { get; set; }
    }
}
