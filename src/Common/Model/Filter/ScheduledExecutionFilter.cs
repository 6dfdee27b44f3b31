using Common.Enum;

namespace Common.Model.Filter
{
    /// <summary>
    /// The scheduled executions list's filter; a null field does not filter.
    /// </summary>
    public class ScheduledExecutionFilter : GenericFilter
    {
        public string Name { get; set; }

        public ExecutionType? ExecutionType { get; set; }

        public RepeatType? RepeatType { get; set; }

        /// <summary>
        /// Only the active (true) or inactive (false) ones.
        /// </summary>
        public bool? Enabled { get; set; }
    }
}
