using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Sends the till sale with the given ID to the distribution centre again.
    /// </summary>
    public class ReSendSellToCediRequest : IReturn<ReSendSellToCediResponse>
    {
        public ReSendSellToCediRequest(long id)
        {
            Id = id;
        }

        public long Id { get; set; }
    }
}
