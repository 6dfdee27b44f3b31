using ServiceStack;

namespace Common.Service.ServiceModel.Payments
{
    /// <summary>
    /// Asks for the payment with the given ID, with its lines.
    /// </summary>
    public class GetPaymentRequest : IReturn<GetPaymentResponse>
    {
        public GetPaymentRequest(long iD)
        {
            ID = iD;
        }

        public long ID { get; set; }
    }
}
