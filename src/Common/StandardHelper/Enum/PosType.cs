namespace StandardHelper.Enum
{
    /// <summary>
    /// The payment terminal's type; 0, the stored default, is none.
    /// </summary>
    public enum PosType
    {
        None = 0,
    }
}
