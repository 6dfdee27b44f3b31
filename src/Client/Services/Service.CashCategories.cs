using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.CashCategories;

namespace Client.Services
{
    public partial class Service
    {
        #region CashCategories

        /// <summary>
        /// The records that match the filter, or an empty array when the call fails (the page
        /// takes the first of them without testing the answer).
        /// </summary>
        public CashCategoryModel[] GetCashCategories(CashCategoryFilter filter)
        {
            return post(new GetCashCategoriesRequest(filter))?.CashCategories ?? new CashCategoryModel[0];
        }

        /// <summary>
        /// How many records match the filter; 0 when the call fails.
        /// </summary>
        public int GetCashCategoriesCount(CashCategoryFilter filter)
        {
            return post(new GetCashCategoriesCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteCashCategories(params CashCategoryModel[] cashCategories)
        {
            return post(new DeleteCashCategoriesRequest(cashCategories)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public CashCategoryModel AddOrUpdateCashCategory(CashCategoryModel model)
        {
            return post(new AddOrUpdateCashCategoryRequest(model))?.CashCategoryModel;
        }

        #endregion CashCategories
    }
}
