using System;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the numbers of the tickets one till issued on a day, only those of the customer
    /// when one is given.
    /// </summary>
    public class GetTicketsFromCashDatetimeRequest : IReturn<GetTicketsFromCashDatetimeResponse>
    {
        public GetTicketsFromCashDatetimeRequest(DateTime date, long cashId, long? customerId)
        {
            Date = date;
            CashId = cashId;
            CustomerId = customerId;
        }

        public DateTime Date { get; set; }

        public long CashId { get; set; }

        public long? CustomerId { get; set; }
    }
}
