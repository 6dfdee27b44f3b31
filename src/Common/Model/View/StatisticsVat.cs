namespace Common.Model.View
{
    /// <summary>
    /// A row of the till sales statistic by VAT rate, as the server returns it.
    /// </summary>
    public class StatisticsVat : StatisticsModel
    {
    }
}
