/*
 * Reply to DeleteWarehousesRequest, adding nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.Warehouse.Response
{
    public class DeleteWarehousesResponse : ResponseBase
    {
    }
}
