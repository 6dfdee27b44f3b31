namespace StandardHelper.Enum
{
    /// <summary>
    /// How a text column's filter compares: the cell contains the text typed, or equals it.
    /// </summary>
    public enum FilterStringType
    {
        Contains = 0,
        Equal,
    }
}
