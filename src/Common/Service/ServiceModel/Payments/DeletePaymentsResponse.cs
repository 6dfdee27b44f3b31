/*
 * Answer to a DeletePaymentsRequest, carrying only the inherited Result flag.
 */
namespace Common.Service.ServiceModel.Payments
{
    public class DeletePaymentsResponse : ResponseBase
    {
    }
}
