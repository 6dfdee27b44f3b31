namespace Common.Enum
{
    /// <summary>
    /// The event ids the client logs its errors under.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// An error while a method builds or fills the page.
        /// </summary>
        MethodEntry = 1000,
    }
}
