namespace Common.Enum
{
    /// <summary>
    /// The make of a scale, which sets how the server talks to it.
    /// </summary>
    public enum BalanceBrand
    {
        None = 0
    }
}
