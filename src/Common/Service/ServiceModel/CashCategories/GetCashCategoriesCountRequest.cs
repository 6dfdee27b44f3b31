using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.CashCategories
{
    /// <summary>
    /// Asks how many records match the filter (its page is not applied).
    /// </summary>
    public class GetCashCategoriesCountRequest : IReturn<GetCashCategoriesCountResponse>
    {
        public GetCashCategoriesCountRequest(CashCategoryFilter filter)
        {
            Filter = filter;
        }

        public CashCategoryFilter Filter { get; set; }
    }
}
