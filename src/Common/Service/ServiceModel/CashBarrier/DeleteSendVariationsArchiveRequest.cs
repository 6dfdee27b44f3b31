using System;
using ServiceStack;

namespace Common.Service.ServiceModel.CashBarrier
{
    /// <summary>
    /// Clears the archive of variations waiting to be sent, up to the date given.
    /// </summary>
    public class DeleteSendVariationsArchiveRequest : IReturn<DeleteSendVariationsArchiveResponse>
    {
        public DeleteSendVariationsArchiveRequest(DateTime upTo)
        {
            UpTo = upTo;
        }

        public DateTime UpTo { get; set; }
    }
}
