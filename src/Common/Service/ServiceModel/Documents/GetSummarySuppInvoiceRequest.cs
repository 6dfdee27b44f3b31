using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the totals of the supplier invoices that match the filter.
    /// </summary>
    public class GetSummarySuppInvoiceRequest : IReturn<GetSummarySuppInvoiceResponse>
    {
        public GetSummarySuppInvoiceRequest(DocumentsFilter filter)
        {
            Filter = filter;
        }

        public DocumentsFilter Filter { get; set; }
    }
}
