using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemsCategories
{
    /// <summary>
    /// Asks for the categories that match the filter.
    /// </summary>
    public class GetItemCategoriesRequest : IReturn<GetItemCategoriesResponse>
    {
        public GetItemCategoriesRequest(ItemsCategoriesFilter filter)
        {
            Filter = filter;
        }

        public ItemsCategoriesFilter Filter { get; set; }
    }
}
