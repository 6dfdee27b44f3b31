namespace Common.Model.View
{
    /// <summary>
    /// A row of the till sales statistic by item of the supplier, in detail, as the server returns it.
    /// </summary>
    public class StatisticsSuppliersExtended : StatisticsModel
    {
    }
}
