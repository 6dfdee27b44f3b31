using Common.Model;
using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemValueLeadgerEntry
{
    /// <summary>
    /// Asks for the valued stock movements that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetItemValueLeadgerEntryRequest : IReturn<GetItemValueLeadgerEntryResponse>
    {
        public GetItemValueLeadgerEntryRequest(ItemValueLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public ItemValueLeadgerEntryFilter Filter { get; set; }
    }
}
