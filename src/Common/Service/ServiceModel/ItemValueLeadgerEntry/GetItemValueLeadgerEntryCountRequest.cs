using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemValueLeadgerEntry
{
    /// <summary>
    /// Asks how many valued stock movements match the filter (its page is not applied).
    /// </summary>
    public class GetItemValueLeadgerEntryCountRequest : IReturn<GetItemValueLeadgerEntryCountResponse>
    {
        public GetItemValueLeadgerEntryCountRequest(ItemValueLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public ItemValueLeadgerEntryFilter Filter { get; set; }
    }
}
