/*
 * Feeds a grid with numerations, counted and fetched a page at a time through the Service.
 */
using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The numerations that match the page's filter.
    /// </summary>
    public class NumerationsProvider : ServiceProvider<NumerationsModel, NumerationsFilter>
    {
        /// <summary>
        /// Both calls are the GetItemPrefix ones, and the rows are the response's
        /// NumerationsModels.
        /// </summary>
        public NumerationsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetItemPrefixCount, filter => service.GetItemPrefix(filter).NumerationsModels)
        {
        }
    }
}
