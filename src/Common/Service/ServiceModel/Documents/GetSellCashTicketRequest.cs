using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for one till ticket: its header line and its lines.
    /// </summary>
    public class GetSellCashTicketRequest : IReturn<GetSellCashTicketResponse>
    {
        public GetSellCashTicketRequest(long id)
        {
            Id = id;
        }

        public long Id { get; set; }
    }
}
