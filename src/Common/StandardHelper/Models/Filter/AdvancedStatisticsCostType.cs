namespace StandardHelper.Models.Filter
{
    /// <summary>
    /// Whether an advanced statistic's costs are taken gross or net.
    /// </summary>
    public enum AdvancedStatisticsCostType
    {
        Gross,
        Net
    }
}
