using System;

namespace StandardHelper.Models.Filter
{
    /// <summary>
    /// What an advanced statistic covers: its kind, period (and the period it is compared with),
    /// groupings and the elements it is limited to. A scheduled execution keeps it as JSON in
    /// SerializedDetail.
    /// </summary>
    public class AdvancedStatisticsFilter
    {
        public AdvancedStatisticsType Type { get; set; }

        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public DateTime? FromCompare { get; set; }

        public DateTime? ToCompare { get; set; }

        public AdvancedStatisticsGrouping Grouping { get; set; }

        /// <summary>
        /// The elements of the grouping taken in (departments, categories, VAT rates...).
        /// </summary>
        public long[] GroupingIDs { get; set; }

        public AdvancedStatisticsTemporaryGrouping TemporaryGrouping { get; set; }

        public AdvancedStatisticsCostType CostType { get; set; }

        public AdvancedStatisticsLevelStock LevelStock { get; set; }

        public long? PriceGroupID { get; set; }

        public long[] WarehouseIDs { get; set; }

        public long[] CustomerID { get; set; }

        public long[] SupplierID { get; set; }

        /// <summary>
        /// Item codes separated by commas, for example "A1,B2".
        /// </summary>
        public string ItemsCode { get; set; }
    }
}
