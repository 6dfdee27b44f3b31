/*
 * Serves stock movements to a list, passing the page's filter to the service's count call and to
 * its fetch call.
 */
using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The stock movements that match the page's filter.
    /// </summary>
    public class ItemLeadgerEntryProvider : ServiceProvider<ItemLeadgerEntryModel, ItemLeadgerEntryFilter>
    {
        /// <summary>
        /// The fetch call returns a wrapper, so the lambda passes on only its
        /// ItemLeadgerEntryModels.
        /// </summary>
        public ItemLeadgerEntryProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetItemLeadgerEntryCount, f => service.GetItemLeadgerEntry(f).ItemLeadgerEntryModels)
        {
        }
    }
}
