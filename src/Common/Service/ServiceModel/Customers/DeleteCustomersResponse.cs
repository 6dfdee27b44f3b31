/*
 * Empty answer to a customer delete, adding nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.Customers
{
    public class DeleteCustomersResponse : ResponseBase
    {
    }
}
