using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.ItemsCategories;

namespace Client.Services
{
    public partial class Service
    {
        #region ItemsCategories

        /// <summary>
        /// The categories that match the filter, or null when the call fails.
        /// </summary>
        public ItemsCategoryModel[] GetItemCategories(ItemsCategoriesFilter filter)
        {
            return post(new GetItemCategoriesRequest(filter))?.ItemsCategories;
        }

        /// <summary>
        /// The callers' other name for GetItemCategories.
        /// </summary>
        public ItemsCategoryModel[] GetItemCategory(ItemsCategoriesFilter filter)
        {
            return GetItemCategories(filter);
        }

        /// <summary>
        /// Stores the category and returns it as stored, or null when the save failed; withImage
        /// false leaves the stored picture as it is.
        /// </summary>
        public ItemsCategoryModel AddOrUpdateItemCategory(ItemsCategoryModel itemsCategory, bool withImage)
        {
            return post(new AddOrUpdateItemCategoryRequest(itemsCategory, withImage))?.ItemsCategory;
        }

        /// <summary>
        /// True when the server deleted the category.
        /// </summary>
        public bool DeleteIteCategory(ItemsCategoryModel itemsCategory)
        {
            return post(new DeleteItemCategoryRequest(itemsCategory)) != null;
        }

        #endregion ItemsCategories
    }
}
