using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.CashCategories
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateCashCategoryRequest : IReturn<AddOrUpdateCashCategoryResponse>
    {
        public AddOrUpdateCashCategoryRequest(CashCategoryModel cashCategoryModel)
        {
            CashCategoryModel = cashCategoryModel;
        }

        public CashCategoryModel CashCategoryModel { get; set; }
    }
}
