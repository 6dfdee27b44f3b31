using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemValueLeadgerEntry
{
    /// <summary>
    /// Asks for the totals of the valued stock movements that match the filter, by kind of movement.
    /// </summary>
    public class GetSummaryItemValueLegerEntryRequest : IReturn<GetSummaryItemValueLegerEntryResponse>
    {
        public GetSummaryItemValueLegerEntryRequest(ItemValueLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public ItemValueLeadgerEntryFilter Filter { get; set; }
    }
}
