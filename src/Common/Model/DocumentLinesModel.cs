namespace Common.Model
{
    /// <summary>
    /// One line of a document.
    /// </summary>
    public class DocumentLinesModel : Models
    {
        public long? ItemId { get; set; }

        public string ItemCode { get; set; }

        public string Description { get; set; }

        public string UM { get; set; }

        /// <summary>
        /// The VAT rate as a fraction: 0.22 is 22%.
        /// </summary>
        public double VatValue { get; set; }

        public double Quantity { get; set; }

        public double UnitPrice { get; set; }

        /// <summary>
        /// The unit price before the line's changes (discounts, ingredient variations).
        /// </summary>
        public double BaseUnitPrice { get; set; }

        public double TotalLineNoVat { get; set; }

        public double TotalLineVat { get; set; }

        public string Info { get; set; }

        #region Restaurant

        /// <summary>
        /// Where the restaurant row stands in the kitchen.
        /// </summary>
        public Common.Enum.RestaurantOrderRowStatus KitchenStatus { get; set; }

        /// <summary>
        /// The collected share of the bill that covers the row; null while none does.
        /// </summary>
        public long? SplitPaymentId { get; set; }

        /// <summary>
        /// Marks a new row until the server gives it an ID.
        /// </summary>
        public string LineGuid { get; set; }

        /// <summary>
        /// Set on the rows of one half-and-half dish.
        /// </summary>
        public string HalfGroupId { get; set; }

        public int? CourseNumber { get; set; }

        public long? FormatId { get; set; }

        /// <summary>
        /// The ingredient changes of the row, as text.
        /// </summary>
        public string Ingredients { get; set; }

        /// <summary>
        /// What the ingredient changes add to the unit price.
        /// </summary>
        public double UnitIngredientsVariation { get; set; }

        public System.DateTime? SentAt { get; set; }

        public System.DateTime? ReadyAt { get; set; }

        public System.DateTime? ServedAt { get; set; }

        #endregion Restaurant
    }
}
