/*
 * Feeds a grid with fidelity point movements, counted and fetched a page at a time through the
 * Service.
 */
using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The fidelity point movements that match the page's filter.
    /// </summary>
    public class PointFidelityLeadgerEntryProvider : ServiceProvider<PointFidelityLeadgerEntryModel, PointFidelityLeadgerEntryFilter>
    {
        /// <summary>
        /// Rows are the response's PointFidelityLeadgerEntryModels, the page set by the filter's
        /// Skip and Take.
        /// </summary>
        public PointFidelityLeadgerEntryProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetPointFidelityLeadgerEntryCount, f => service.GetPointFidelityLeadgerEntry(f).PointFidelityLeadgerEntryModels)
        {
        }
    }
}
