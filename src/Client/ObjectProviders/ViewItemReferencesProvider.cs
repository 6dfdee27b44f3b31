using Client.Services;
using Common.Model.Filter;
using Common.Model.View;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The item references of one supplier that match the picker's filter.
    /// </summary>
    public class ViewItemReferencesProvider : ServiceProvider<ViewItemReferenceModel, ViewItemReferenceFilter>
    {
        public ViewItemReferencesProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetViewItemReferencesCount, service.GetViewItemReferences)
        {
        }
    }
}
