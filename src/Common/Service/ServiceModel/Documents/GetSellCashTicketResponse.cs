/*
 * Answer to GetSellCashTicketRequest: one till ticket, split into its header line and its item
 * lines.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Documents
{
    public class GetSellCashTicketResponse : DocumentResponseBase
    {
        public DocumentLinesModel TicketHeader { get; set; }

        public DocumentLinesModel[] TicketLines { get; set; }
    }
}
