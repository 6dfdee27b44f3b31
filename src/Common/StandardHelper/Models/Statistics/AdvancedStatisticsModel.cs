namespace StandardHelper.Models.Statistics
{
    /// <summary>
    /// One row of an advanced statistic: the key it is sorted by and its total for the group.
    /// The rows of a statistic are of the kind's own type (sell, buy, movement).
    /// </summary>
    public class AdvancedStatisticsModel
    {
        /// <summary>
        /// The key the rows are put in order by (the group and the period).
        /// </summary>
        public string TidyBase { get; set; }

        public double? TotalGrouped { get; set; }
    }
}
