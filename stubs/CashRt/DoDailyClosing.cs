// Stands in for the CashRt fiscal printer driver (a device; NuGet does not serve it): the callback
// the driver asks whether it may run the printer's daily closing.

namespace CashRt
{
    /// <summary>
    /// Answers whether the fiscal printer may run its daily closing now.
    /// </summary>
    public delegate bool DoDailyClosing();
}
