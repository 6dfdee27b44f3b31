using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The cash categories that match the page's filter.
    /// </summary>
    public class CashCategoriesProvider : ServiceProvider<CashCategoryModel, CashCategoryFilter>
    {
        public CashCategoriesProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetCashCategoriesCount, service.GetCashCategories)
        {
        }
    }
}
