using System.Globalization;

namespace Common.LocalResources._LocalResourcesProperties
{
    /// <summary>
    /// The local settings the client shows values with.
    /// </summary>
    public class LocalResourcesProperty
    {
        private static readonly LocalResourcesProperty _instance = new LocalResourcesProperty();

        private LocalResourcesProperty()
        {
        }

        public static LocalResourcesProperty Instance()
        {
            return _instance;
        }

        /// <summary>
        /// How amounts are written: the current culture's currency symbol and separators.
        /// </summary>
        public NumberFormatInfo Currency
        {
            get { return CultureInfo.CurrentCulture.NumberFormat; }
        }
    }
}
