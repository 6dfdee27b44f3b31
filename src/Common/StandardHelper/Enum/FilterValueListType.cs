namespace StandardHelper.Enum
{
    /// <summary>
    /// How a list column's filter compares the cell with the values chosen.
    /// </summary>
    public enum FilterValueListType
    {
        /// <summary>
        /// The cell passes when its value is one of those chosen.
        /// </summary>
        In = 0,
    }
}
