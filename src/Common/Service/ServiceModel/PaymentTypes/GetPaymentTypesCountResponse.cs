/*
 * Carries how many payment type records matched the filter, its page ignored.
 */
namespace Common.Service.ServiceModel.PaymentTypes
{
    public class GetPaymentTypesCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
