using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the totals of the customer packing slips that match the filter.
    /// </summary>
    public class GetSummaryCustPackingSlipRequest : IReturn<GetSummaryCustPackingSlipResponse>
    {
        public GetSummaryCustPackingSlipRequest(DocumentsFilter filter)
        {
            Filter = filter;
        }

        public DocumentsFilter Filter { get; set; }
    }
}
