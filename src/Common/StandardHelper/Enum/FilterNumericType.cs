namespace StandardHelper.Enum
{
    /// <summary>
    /// How a number column's filter compares the cell with the number typed.
    /// </summary>
    public enum FilterNumericType
    {
        Equal = 0,
        Greater,
        Less,
    }
}
