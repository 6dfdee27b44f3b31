namespace Common.Helper
{
    /// <summary>
    /// How a grid column's filter text compares with the cell value.
    /// </summary>
    public enum FilterOperator
    {
        Contains,
        Equal,
        Greater,
        Less,
        Between,
    }
}
