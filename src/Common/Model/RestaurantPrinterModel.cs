using Common.Enum;
using StandardHelper.Enum;

namespace Common.Model
{
    /// <summary>
    /// A printer of the restaurant (a kitchen station or a till printer).
    /// </summary>
    public class RestaurantPrinterModel : Models
    {
        public string Printer { get; set; }

        public PrinterContext Context { get; set; }

        public PrinterConnectionType ConnectionType { get; set; }

        /// <summary>
        /// The network address; used when ConnectionType is not USB.
        /// </summary>
        public string Address { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// The printer's path; used when ConnectionType is USB.
        /// </summary>
        public string PrinterPath { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// Context as the grid shows it.
        /// </summary>
        public string _ContextString => Context.ToString();

        /// <summary>
        /// ConnectionType as the grid shows it.
        /// </summary>
        public string _ConnectionTypeString => ConnectionType.ToString();
    }
}
