using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the totals of the till sales that match the filter.
    /// </summary>
    public class GetSummarySellCashBarrierRequest : IReturn<GetSummarySellCashBarrierResponse>
    {
        public GetSummarySellCashBarrierRequest(DocumentsFilter filter)
        {
            Filter = filter;
        }

        public DocumentsFilter Filter { get; set; }
    }
}
