namespace Common.Enum
{
    /// <summary>
    /// The loyalty service the server works with.
    /// </summary>
    public enum FidelityEngine
    {
        None
    }
}
