/*
 * Reply to GetItemCategoriesRequest, holding the category models that match the filter.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ItemsCategories
{
    public class GetItemCategoriesResponse : ResponseBase
    {
        public ItemsCategoryModel[] ItemsCategories { get; set; }
    }
}
