using System;
using Common.Model;
using Common.Service.ServiceModel.Documents;

namespace Client.Services
{
    public partial class Service
    {
        #region CustPackingSlip

        /// <summary>
        /// The numbers of the tickets the till issued on the day (of the customer when given);
        /// none when the call fails.
        /// </summary>
        public string[] GetTicketsFromCashDatetime(DateTime date, long cashId, long? customerId)
        {
            return post(new GetTicketsFromCashDatetimeRequest(date, cashId, customerId))?.Tickets ?? Array.Empty<string>();
        }

        /// <summary>
        /// The lines of the till ticket as customer document lines. When the call fails the answer
        /// has Result false and no line.
        /// </summary>
        public GetCustDocLineFromTicketResponse GetCustDocLineFromTicket(DateTime date, int? cashCode, string ticketNumber, string user, bool markAsAssociated)
        {
            return post(new GetCustDocLineFromTicketRequest(date, cashCode, ticketNumber, user, markAsAssociated))
                ?? new GetCustDocLineFromTicketResponse { DocumentLinesModels = Array.Empty<DocumentLinesModel>() };
        }

        #endregion CustPackingSlip
    }
}
