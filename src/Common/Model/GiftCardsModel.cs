using System;

namespace Common.Model
{
    /// <summary>
    /// A gift card: its code, the customer it belongs to, how much it was loaded with and how
    /// much is spent, the dates it is valid between, and the till lines it was used on.
    /// </summary>
    public class GiftCardsModel : Models
    {
        public string CardCode { get; set; }

        public long? CustomerID { get; set; }

        /// <summary>
        /// The customer's name, as the server sends it for the list.
        /// </summary>
        public string _customer { get; set; }

        public double Amount { get; set; }

        public double Spent { get; set; }

        public double Residual { get; set; }

        public DateTime? ValidityFrom { get; set; }

        public DateTime? ValidityTo { get; set; }

        public bool Expired { get; set; }

        public bool Closed { get; set; }

        public string Info { get; set; }

        /// <summary>
        /// The till lines the card paid, as the server sends them with the card.
        /// </summary>
        public DocumentLinesModel[] Transactions { get; set; }
    }
}
