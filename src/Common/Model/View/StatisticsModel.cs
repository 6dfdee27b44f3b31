namespace Common.Model.View
{
    /// <summary>
    /// A row of a till sales statistic; each statistic's rows are of its own type.
    /// </summary>
    public class StatisticsModel
    {
    }
}
