namespace Common.Enum
{
    /// <summary>
    /// What a scheduled execution runs.
    /// </summary>
    public enum ExecutionType
    {
        BatchFile,
        SqlFile,
        ReportToEmail,
        ReportToFolder
    }
}
