using System;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the lines of a till ticket as lines of a customer document.
    /// </summary>
    public class GetCustDocLineFromTicketRequest : IReturn<GetCustDocLineFromTicketResponse>
    {
        public GetCustDocLineFromTicketRequest(DateTime date, int? cashCode, string ticketNumber, string user, bool markAsAssociated)
        {
            Date = date;
            CashCode = cashCode;
            TicketNumber = ticketNumber;
            User = user;
            MarkAsAssociated = markAsAssociated;
        }

        public DateTime Date { get; set; }

        public int? CashCode { get; set; }

        public string TicketNumber { get; set; }

        /// <summary>
        /// The user who asks.
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// True marks the ticket on the server as taken into a document.
        /// </summary>
        public bool MarkAsAssociated { get; set; }
    }
}
