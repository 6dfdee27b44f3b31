/*
 * Request that deletes one category, passed as its whole model, answered by
 * DeleteItemCategoryResponse.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemsCategories
{
    /// <summary>
    /// Deletes the category given.
    /// </summary>
    public class DeleteItemCategoryRequest : IReturn<DeleteItemCategoryResponse>
    {
        /// <summary>
        /// The model is stored as passed, with no check for null.
        /// </summary>
        public DeleteItemCategoryRequest(ItemsCategoryModel itemsCategory)
        {
            ItemsCategory = itemsCategory;
        }

        public ItemsCategoryModel ItemsCategory { get; set; }
    }
}
