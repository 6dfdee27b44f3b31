// Stands in for the CashRt fiscal printer driver (a device; NuGet does not serve it): an open
// fiscal printer.

namespace CashRt
{
    /// <summary>
    /// An open fiscal printer: Sell issues a receipt and gives its number, Close lets the printer go.
    /// </summary>
    public interface ICashRt
    {
        /// <summary>
        /// Issues a receipt of rows paid by payments; true when it is issued, and then ticketNo is
        /// its number.
        /// </summary>
        bool Sell(SellRow[] rows, Payments payments, string lotteryCode, ref string ticketNo);

        /// <summary>
        /// Lets the printer go; the instance sells nothing more.
        /// </summary>
        void Close();
    }
}
