using System;
using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A job the server runs on a schedule: a batch or SQL file, or a report sent by e-mail or
    /// written to a folder.
    /// </summary>
    public class ScheduledExecutionModel : Models
    {
        public string Name { get; set; }

        public ExecutionType ExecutionType { get; set; }

        public RepeatType RepeatType { get; set; }

        /// <summary>
        /// The day of the week of a weekly job.
        /// </summary>
        public SpecificWeekDay SpecificWeekDay { get; set; }

        /// <summary>
        /// The day of the month of a monthly job.
        /// </summary>
        public int? SpecificDay { get; set; }

        public TimeSpan? ExecutionTime { get; set; }

        public bool Active { get; set; }

        public DateTime? LastExecution { get; set; }

        public string ExecutionResult { get; set; }

        /// <summary>
        /// The batch or SQL file to run, or the folder a report is written to.
        /// </summary>
        public string BatchFilePath { get; set; }

        public string MailObject { get; set; }

        public string MailTo { get; set; }

        public string MailCC { get; set; }

        public ExportReportType ExportReportType { get; set; }

        public ReportFormat ReportFormat { get; set; }

        /// <summary>
        /// How many periods back from the run date the report covers (zero or negative).
        /// </summary>
        public int? Offset { get; set; }

        /// <summary>
        /// The report's filters, an AdvancedStatisticsFilter as JSON.
        /// </summary>
        public string SerializedDetail { get; set; }
    }
}
