namespace Common.Enum
{
    /// <summary>
    /// The category of an imported promotion (shown in the import buffer). No caller
    /// names any of its values.
    /// </summary>
    public enum PromoCategory
    {
    }
}
