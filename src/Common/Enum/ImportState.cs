namespace Common.Enum
{
    /// <summary>
    /// Where a row of the import buffer stands: New rows wait to be checked, Ready rows are taken
    /// into the records by the server.
    /// </summary>
    public enum ImportState
    {
        New = 0,
        Ready = 1,
    }
}
