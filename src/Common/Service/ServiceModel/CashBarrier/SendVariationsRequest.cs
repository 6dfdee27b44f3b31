using System;
using ServiceStack;

namespace Common.Service.ServiceModel.CashBarrier
{
    /// <summary>
    /// One step of sending the variations to the tills and scales: Send false builds them; Send
    /// true sends Take items from Skip on, and with Take 0 closes the send. Sync sends every item,
    /// not only the changed ones. ItemListID is the list the sent items are recorded in, if any.
    /// </summary>
    public class SendVariationsRequest : IReturn<SendVariationsResponse>
    {
        public SendVariationsRequest(bool send, int skip, int take, bool sync, DateTime updateDate, long? itemListID)
        {
            Send = send;
            Skip = skip;
            Take = take;
            Sync = sync;
            UpdateDate = updateDate;
            ItemListID = itemListID;
        }

        public bool Send { get; set; }

        public int Skip { get; set; }

        public int Take { get; set; }

        public bool Sync { get; set; }

        public DateTime UpdateDate { get; set; }

        public long? ItemListID { get; set; }
    }
}
