namespace Common.Model.Filter
{
    /// <summary>
    /// A GenericFilter whose filterData keys are property paths of the filter T.
    /// </summary>
    public class Filters<T> : GenericFilter where T : GenericFilter
    {
    }
}
