using Common.Model;
using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemLeadgerEntry
{
    /// <summary>
    /// Asks for the stock movements that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetItemLeadgerEntryRequest : IReturn<GetItemLeadgerEntryResponse>
    {
        public GetItemLeadgerEntryRequest(ItemLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public ItemLeadgerEntryFilter Filter { get; set; }
    }
}
