namespace StandardHelper.Enum
{
    /// <summary>
    /// The fiscal printer's model; 0, the stored default, is none.
    /// </summary>
    public enum CashRtModel
    {
        None = 0,
    }
}
