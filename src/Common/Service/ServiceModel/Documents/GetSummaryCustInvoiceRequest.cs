using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the totals of the customer invoices that match the filter.
    /// </summary>
    public class GetSummaryCustInvoiceRequest : IReturn<GetSummaryCustInvoiceResponse>
    {
        public GetSummaryCustInvoiceRequest(DocumentsFilter filter)
        {
            Filter = filter;
        }

        public DocumentsFilter Filter { get; set; }
    }
}
