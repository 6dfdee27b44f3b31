using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the totals of the supplier packing slips that match the filter.
    /// </summary>
    public class GetSummarySuppPackingSlipRequest : IReturn<GetSummarySuppPackingSlipResponse>
    {
        public GetSummarySuppPackingSlipRequest(DocumentsFilter filter)
        {
            Filter = filter;
        }

        public DocumentsFilter Filter { get; set; }
    }
}
