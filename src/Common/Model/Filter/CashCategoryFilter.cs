namespace Common.Model.Filter
{
    public class CashCategoryFilter : GenericFilter
    {
        public CashCategoryFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Whether the server sends each category's image.
        /// </summary>
        public bool WithImage { get; set; }

        /// <summary>
        /// Every cash category, not one page of them.
        /// </summary>
        public bool All { get; set; }
    }
}
