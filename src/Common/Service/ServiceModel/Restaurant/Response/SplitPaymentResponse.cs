/*
 * Answer to SplitPaymentRequest; it adds no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class SplitPaymentResponse : ResponseBase
    {
    }
}
