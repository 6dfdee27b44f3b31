/*
 * Request for deleting cash categories; ServiceStack's IReturn ties it to
 * DeleteCashCategoriesResponse, so a typed client gets that reply type.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.CashCategories
{
    /// <summary>
    /// Deletes the records given.
    /// </summary>
    public class DeleteCashCategoriesRequest : IReturn<DeleteCashCategoriesResponse>
    {
        public DeleteCashCategoriesRequest(CashCategoryModel[] cashCategories)
        {
            CashCategories = cashCategories;
        }

        /// <summary>
        /// Whole category models are sent here, not just their IDs.
        /// </summary>
        public CashCategoryModel[] CashCategories { get; set; }
    }
}
