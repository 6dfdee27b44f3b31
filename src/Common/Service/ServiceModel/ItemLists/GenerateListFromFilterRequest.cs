using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemLists
{
    /// <summary>
    /// Makes an item list of the items that match the filter.
    /// </summary>
    public class GenerateListFromFilterRequest : IReturn<GenerateListFromFilterResponse>
    {
        public GenerateListFromFilterRequest(ViewItemFilter filter, string shelfCategory, long? shelfCode, string user)
        {
            Filter = filter;
            ShelfCategory = shelfCategory;
            ShelfCode = shelfCode;
            User = user;
        }

        public ViewItemFilter Filter { get; set; }

        public string ShelfCategory { get; set; }

        public long? ShelfCode { get; set; }

        /// <summary>
        /// The user the list is made by.
        /// </summary>
        public string User { get; set; }
    }
}
