using Common.Model;

namespace Common.Service.ServiceModel.ItemsCategories
{
    public class AddOrUpdateItemCategoryResponse : ResponseBase
    {
        /// <summary>
        /// The category as stored, with its ID.
        /// </summary>
        public ItemsCategoryModel ItemsCategory { get; set; }
    }
}
