/*
 * Answer to GetCashCategoriesRequest: the matching categories, a single page when the filter is
 * paged.
 */
using Common.Model;

namespace Common.Service.ServiceModel.CashCategories
{
    public class GetCashCategoriesResponse : ResponseBase
    {
        public CashCategoryModel[] CashCategories { get; set; }
    }
}
