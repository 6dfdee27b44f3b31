/*
 * Reply to DeleteSuppliersRequest, adding nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.Suppliers
{
    public class DeleteSuppliersResponse : ResponseBase
    {
    }
}
