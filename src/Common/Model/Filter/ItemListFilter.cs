namespace Common.Model.Filter
{
    /// <summary>
    /// Which item lists a list asks for; a null or empty criterion does not filter.
    /// </summary>
    public class ItemListFilter : GenericFilter
    {
        /// <param name="all">True asks for every list, whatever the other criteria.</param>
        public ItemListFilter(bool all = false, string itemListCode = null, string description = null, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            All = all;
            ItemListCode = itemListCode;
            Description = description;
        }

        public bool All { get; set; }

        public string ItemListCode { get; set; }

        public string Description { get; set; }
    }
}
