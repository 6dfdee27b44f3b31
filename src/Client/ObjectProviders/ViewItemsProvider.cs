using Client.Services;
using Common.Model.Filter;
using Common.Model.View;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The items, as the lists show them, that match the page's filter.
    /// </summary>
    public class ViewItemsProvider : ServiceProvider<ViewItemModel, ViewItemFilter>
    {
        public ViewItemsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetViewItemsCount, service.GetViewItems)
        {
        }
    }
}
