using System;

namespace Common.Helper.Extention
{
    /// <summary>
    /// Logging of a caught exception in the form the wizards write it.
    /// </summary>
    public static class ExceptionExtender
    {
        /// <summary>
        /// Writes the exception to the client's log.
        /// </summary>
        public static void Error(this Exception ex)
        {
            Logger.Error(ex);
        }
    }
}
