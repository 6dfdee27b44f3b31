namespace Common.Model.Filter
{
    public class PriceGroupsFilter : GenericFilter
    {
        public PriceGroupsFilter(string priceGroup = "", long? id = null, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            PriceGroup = priceGroup;
            ID = id;
        }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string PriceGroup { get; set; }

        /// <summary>
        /// Every price group, not one page of them.
        /// </summary>
        public bool All { get; set; }

        /// <summary>
        /// Only the price groups mapped to these slave servers; null does not filter.
        /// </summary>
        public long[] ServerSlaveIDs { get; set; }
    }
}
