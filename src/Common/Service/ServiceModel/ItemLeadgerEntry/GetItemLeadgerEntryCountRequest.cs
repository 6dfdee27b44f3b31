using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemLeadgerEntry
{
    /// <summary>
    /// Asks how many stock movements match the filter (its page is not applied).
    /// </summary>
    public class GetItemLeadgerEntryCountRequest : IReturn<GetItemLeadgerEntryCountResponse>
    {
        public GetItemLeadgerEntryCountRequest(ItemLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public ItemLeadgerEntryFilter Filter { get; set; }
    }
}
