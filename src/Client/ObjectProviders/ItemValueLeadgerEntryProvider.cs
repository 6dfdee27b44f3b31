using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The valued stock movements that match the page's filter.
    /// </summary>
    public class ItemValueLeadgerEntryProvider : ServiceProvider<ItemValueLeadgerEntryModel, ItemValueLeadgerEntryFilter>
    {
        public ItemValueLeadgerEntryProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetItemValueLeadgerEntryCount, f => service.GetItemValueLeadgerEntry(f).ItemValueLeadgerEntryModels)
        {
        }
    }
}
