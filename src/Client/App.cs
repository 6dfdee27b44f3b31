namespace Client
{
    /// <summary>
    /// What the Client pages share with the program, reached from their namespaces as App.
    /// </summary>
    public static class App
    {
        /// <summary>
        /// The event ids the pages log their errors with (Logger.Error's eventId).
        /// </summary>
        public enum LoggerEventId
        {
            Search = 1,
            Validate = 2,
        }
    }
}
