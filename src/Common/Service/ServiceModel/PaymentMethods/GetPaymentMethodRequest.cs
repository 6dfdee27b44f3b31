using ServiceStack;

namespace Common.Service.ServiceModel.PaymentMethods
{
    /// <summary>
    /// Asks for the payment method with the ID.
    /// </summary>
    public class GetPaymentMethodRequest : IReturn<GetPaymentMethodResponse>
    {
        public GetPaymentMethodRequest(long iD)
        {
            ID = iD;
        }

        public long ID { get; set; }
    }
}
