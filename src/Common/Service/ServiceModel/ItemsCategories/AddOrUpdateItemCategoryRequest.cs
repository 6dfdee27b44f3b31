using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemsCategories
{
    /// <summary>
    /// Stores the category: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateItemCategoryRequest : IReturn<AddOrUpdateItemCategoryResponse>
    {
        public AddOrUpdateItemCategoryRequest(ItemsCategoryModel itemsCategory, bool withImage)
        {
            ItemsCategory = itemsCategory;
            WithImage = withImage;
        }

        public ItemsCategoryModel ItemsCategory { get; set; }

        /// <summary>
        /// Whether the category's picture is stored too (false keeps the stored one).
        /// </summary>
        public bool WithImage { get; set; }
    }
}
