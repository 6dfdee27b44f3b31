/*
 * Answer to AddOrUpdateCashCategoryRequest, which carries a cash category model back to the
 * caller.
 */
using Common.Model;

namespace Common.Service.ServiceModel.CashCategories
{
    public class AddOrUpdateCashCategoryResponse : ResponseBase
    {
        public CashCategoryModel CashCategoryModel { get; set; }
    }
}
