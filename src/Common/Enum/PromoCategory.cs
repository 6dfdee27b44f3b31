namespace Common.Enum
{
    /// <summary>
    /// The category of an imported promotion (shown in the import buffer). The first commit
    /// names none of its values.
    /// </summary>
    public enum PromoCategory
    {
    }
}
