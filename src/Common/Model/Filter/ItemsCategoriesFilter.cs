using Common.Enum;

namespace Common.Model.Filter
{
    public class ItemsCategoriesFilter : GenericFilter
    {
        public ItemsCategoriesFilter(CategoryType categoryType = default, bool onlySub = false, bool onlyMain = false,
            string category = "", long? id = null, string importAlias = "", bool isExport = false, bool fillServers = false,
            long? mainCategoryID = null) : base(isExport, fillServers)
        {
            CategoryType = categoryType;
            OnlySubCategories = onlySub;
            OnlyMainCategories = onlyMain;
            Category = category;
            ID = id;
            ImportAlias = importAlias;
            MainCategoryID = mainCategoryID;
        }

        public CategoryType CategoryType { get; set; }

        public bool OnlySubCategories { get; set; }

        public bool OnlyMainCategories { get; set; }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string ImportAlias { get; set; }

        /// <summary>
        /// Only the sub-categories of this main category.
        /// </summary>
        public long? MainCategoryID { get; set; }

        public bool OnlyRootCategories { get; set; }

        /// <summary>
        /// Whether the server sends each category's picture.
        /// </summary>
        public bool WithImage { get; set; }

        /// <summary>
        /// Every category of every type, nested under an entry with ID 0 for the top level.
        /// </summary>
        public bool All { get; set; }
    }
}
