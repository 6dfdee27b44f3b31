namespace Common.Model.Filter
{
    /// <summary>
    /// Which suppliers a list asks for; a null or empty criterion does not filter.
    /// </summary>
    public class SuppliersFilter : GenericFilter
    {
        /// <param name="society">Part of the company name; empty does not filter.</param>
        /// <param name="id">Only the supplier with this key; null does not filter.</param>
        public SuppliersFilter(string society = "", long? id = null, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            Society = society;
            ID = id;
        }

        public string Society { get; set; }

        public string ImportAlias { get; set; }

        /// <summary>
        /// True asks for every supplier, whatever the other criteria.
        /// </summary>
        public bool All { get; set; }
    }
}
