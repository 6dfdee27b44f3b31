using ServiceStack;

namespace Common.Service.ServiceModel.PaymentTypes
{
    /// <summary>
    /// Asks for the payment type with the ID.
    /// </summary>
    public class GetPaymentTypeRequest : IReturn<GetPaymentTypeResponse>
    {
        public GetPaymentTypeRequest(long iD)
        {
            ID = iD;
        }

        public long ID { get; set; }
    }
}
