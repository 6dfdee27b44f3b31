// Stands in for the CashRt fiscal printer driver (a device; NuGet does not serve it): one row of a
// fiscal receipt.

namespace CashRt
{
    /// <summary>
    /// One row of a fiscal receipt: the printer's department (VAT group), the text, the price and
    /// the quantity, with its discount and increment.
    /// </summary>
    public class SellRow
    {
        public int Department { get; set; }

        public string Description { get; set; }

        public double Discount { get; set; }

        public double Increments { get; set; }

        public bool Free { get; set; }

        public bool Return { get; set; }

        public double Price { get; set; }

        public int Quantity { get; set; }
    }
}
