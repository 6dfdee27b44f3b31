using StandardHelper.Models.Statistics;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// A row of the report of an advanced statistic of stock movements: the row's key and total and its
    /// share of the statistic's total.
    /// </summary>
    public class AdvancedStatisticMovementReportModel
    {
        public AdvancedStatisticMovementReportModel(AdvancedStatisticsMovementModel row, double total)
        {
            TidyBase = row?.TidyBase;
            TotalGrouped = row?.TotalGrouped ?? 0;
            // A statistic whose total is 0 gives every row a share of 0.
            Percentage = total == 0 ? 0 : TotalGrouped / total;
        }

        public string TidyBase { get; set; }

        public double TotalGrouped { get; set; }

        /// <summary>
        /// The row's share of the total, 0..1.
        /// </summary>
        public double Percentage { get; set; }
    }
}
