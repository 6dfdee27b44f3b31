using Client.Services;
using Common.Model.Filter;
using Common.Model.View;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The meat traceability records that match the page's filter.
    /// </summary>
    public class ViewMeatControlsProvider : ServiceProvider<ViewMeatControlModel, ViewMeatControlFilter>
    {
        public ViewMeatControlsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetViewMeatControlsCount, service.GetViewMeatControls)
        {
        }
    }
}
