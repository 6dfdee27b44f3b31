using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The item lists that match the page's filter.
    /// </summary>
    public class ItemListProvider : ServiceProvider<ItemListModel, ItemListFilter>
    {
        public ItemListProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetItemListsCount, service.GetItemLists)
        {
        }
    }
}
