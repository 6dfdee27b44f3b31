using Common.Enum;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Merges the packing slips with the given IDs into invoices of the target kind.
    /// </summary>
    public class ConvertIntoInvoiceRequest : IReturn<ConvertIntoInvoiceResponse>
    {
        public ConvertIntoInvoiceRequest(long[] ids, DocumentType target)
        {
            Ids = ids;
            Target = target;
        }

        public long[] Ids { get; set; }

        public DocumentType Target { get; set; }
    }
}
