using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.CashCategories
{
    /// <summary>
    /// Asks for the records that match the filter (one page of them when the filter carries one).
    /// </summary>
    public class GetCashCategoriesRequest : IReturn<GetCashCategoriesResponse>
    {
        public GetCashCategoriesRequest(CashCategoryFilter filter)
        {
            Filter = filter;
        }

        public CashCategoryFilter Filter { get; set; }
    }
}
