namespace Common.Model.Filter
{
    public class WarehouseFilter : GenericFilter
    {
        public WarehouseFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Warehouse { get; set; }

        /// <summary>
        /// Every warehouse, not one page of them.
        /// </summary>
        public bool All { get; set; }
    }
}
