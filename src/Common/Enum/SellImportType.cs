namespace Common.Enum
{
    /// <summary>
    /// Where the server imports the tills' sales from.
    /// </summary>
    public enum SellImportType
    {
        Exit
    }
}
