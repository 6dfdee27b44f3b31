// Stands in for the CashRt fiscal printer driver (a device; NuGet does not serve it): the factory
// that opens the fiscal printer.

using System.Windows.Threading;

namespace CashRt
{
    /// <summary>
    /// Opens the fiscal printer for the caller's dispatcher. This stand-in opens a
    /// <see cref="CashRtStandIn"/>, which holds the receipts it is given instead of printing them.
    /// </summary>
    public class CashFactory
    {
        private readonly Dispatcher _dispatcher;

        public CashFactory(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Opens the printer; doDailyClosing answers whether it may run its daily closing.
        /// </summary>
        public ICashRt CreateCashRt(DoDailyClosing doDailyClosing)
        {
            return new CashRtStandIn(_dispatcher, doDailyClosing);
        }
    }
}
