using System;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the lines of the supplier's document with this code, ready to import into the
    /// document with the ID given.
    /// </summary>
    public class LoadDocLineRequest : IReturn<LoadDocLineResponse>
    {
        public LoadDocLineRequest(long documentId, long? supplierId, string documentCode, DateTime? date)
        {
            DocumentId = documentId;
            SupplierId = supplierId;
            DocumentCode = documentCode;
            Date = date;
        }

        public long DocumentId { get; set; }

        public long? SupplierId { get; set; }

        public string DocumentCode { get; set; }

        public DateTime? Date { get; set; }
    }
}
