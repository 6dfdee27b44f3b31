namespace Common.Model.Filter
{
    /// <summary>
    /// Narrows a till sales statistic; a null criterion does not filter.
    /// </summary>
    public class StatisticsFilter
    {
        public long[] Warehouses { get; set; }

        public long[] Departments { get; set; }

        public long[] Vats { get; set; }

        /// <summary>
        /// The tills.
        /// </summary>
        public long[] Cashes { get; set; }

        /// <summary>
        /// The codes of the items.
        /// </summary>
        public string[] Items { get; set; }

        public long? SupplierId { get; set; }

        /// <summary>
        /// The supplier's name, as the report's filter line shows it.
        /// </summary>
        public string Supplier { get; set; }
    }
}
