using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemLeadgerEntry
{
    /// <summary>
    /// Asks for the totals of the stock movements that match the filter, by kind of movement.
    /// </summary>
    public class GetSummaryItemLegerEntryRequest : IReturn<GetSummaryItemLegerEntryResponse>
    {
        public GetSummaryItemLegerEntryRequest(ItemLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public ItemLeadgerEntryFilter Filter { get; set; }
    }
}
