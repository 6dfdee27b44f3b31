// Stands in for the CashRt fiscal printer driver (a device; NuGet does not serve it): the payment
// part of a fiscal receipt.

namespace CashRt
{
    /// <summary>
    /// How a fiscal receipt is paid: the total, the amount of each payment type, the change, and
    /// the text lines printed at the end of the receipt.
    /// </summary>
    public class Payments
    {
        public double[] Tickets { get; set; }

        public double Total { get; set; }

        public double TotalCash { get; set; }

        public double TotalCard { get; set; }

        public double TotalTicket { get; set; }

        public double TotalCoupon { get; set; }

        public double TotalFidelity { get; set; }

        public double TotalCheck { get; set; }

        public double TotalCredit { get; set; }

        public double TotalDiscount { get; set; }

        public double TotalIncrements { get; set; }

        public double Rest { get; set; }

        public double Arr { get; set; }

        public string[] EndStrings { get; set; }

        public string[] PosPayment { get; set; }
    }
}
