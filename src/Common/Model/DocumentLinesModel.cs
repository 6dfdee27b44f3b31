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

        public Common.Enum.UMs? UM { get; set; }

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

        /// <summary>
        /// The cash ticket the line came from, for the lines of a sales document; null otherwise.
        /// </summary>
        public long? DocLineTicketId { get; set; }

        /// <summary>
        /// The supplier's code of the line's item.
        /// </summary>
        public string ItemReference { get; set; }

        #region Till ticket

        /// <summary>
        /// The department of the line's item.
        /// </summary>
        public string ItemDepartment { get; set; }

        /// <summary>
        /// The margin of the line: its amount without VAT less what its goods cost.
        /// </summary>
        public double _totalMargin => TotalLineNoVat - TotalCost;

        /// <summary>
        /// The number of the till ticket the line belongs to.
        /// </summary>
        public string TicketNo { get; set; }

        public System.DateTime? TicketDateTime { get; set; }

        /// <summary>
        /// The name of the till that issued the ticket.
        /// </summary>
        public string _cashName { get; set; }

        /// <summary>
        /// On a ticket's header line: how many items and how many lines the ticket has.
        /// </summary>
        public double TotalItemTicket { get; set; }

        public int TotalRowTicket { get; set; }

        /// <summary>
        /// The part of the ticket paid with a quotation (a customer's prepaid order).
        /// </summary>
        public double Quotation { get; set; }

        /// <summary>
        /// The part of the ticket left on the customer's credit.
        /// </summary>
        public double Credits { get; set; }

        public double PaymentCash { get; set; }

        public double PaymentCoupon { get; set; }

        public double PaymentPos { get; set; }

        public double? PaymentTicket { get; set; }

        public double PaymentFidelity { get; set; }

        /// <summary>
        /// The till that issued the ticket: its name and its key.
        /// </summary>
        public string CashBarrier { get; set; }

        public long? CashBarrierId { get; set; }

        public string Customer { get; set; }

        public long? CustomerID { get; set; }

        /// <summary>
        /// The kind of meal ticket the ticket was paid with, and the value of one of them.
        /// </summary>
        public long? TicketsTypeID { get; set; }

        public double? TicketSingleValue { get; set; }

        /// <summary>
        /// The part of the ticket that was invoiced.
        /// </summary>
        public double TotalTicketInvoice { get; set; }

        #endregion Till ticket

        #region Reading by the assistant

        /// <summary>
        /// The line was read from a document by the assistant.
        /// </summary>
        public bool _iaLetta { get; set; }

        /// <summary>
        /// Why the assistant's reading of the line needs checking; empty when it does not.
        /// </summary>
        public string _iaMotivo { get; set; }

        /// <summary>
        /// The user has checked the line.
        /// </summary>
        public bool _iaVerificata { get; set; }

        /// <summary>
        /// A line read by the assistant with a reason to check it that the user has not checked yet.
        /// </summary>
        public bool _iaDaVerificare => _iaLetta && !string.IsNullOrEmpty(_iaMotivo) && !_iaVerificata;

        #endregion Reading by the assistant

        #region Document wizards

        public long DocumentId { get; set; }

        public Common.Enum.DocumentLineType DocLineType { get; set; }

        public bool Confirmed { get; set; }

        public bool Closed { get; set; }

        public string Lot { get; set; }

        public System.DateTime? Expiration { get; set; }

        /// <summary>
        /// The item variant lines (ItemVariantLine1ID/ItemVariantLine2ID) of the line's item.
        /// </summary>
        public long? Variant1 { get; set; }

        public long? Variant2 { get; set; }

        public double UnitCost { get; set; }

        public double TotalCost { get; set; }

        public double TotalDiscount { get; set; }

        /// <summary>
        /// The item's sell price, shown beside the line's own price.
        /// </summary>
        public double _sellPrice { get; set; }

        /// <summary>
        /// The margin of the line as a fraction of its amount without VAT: 0.2 is 20%.
        /// </summary>
        public double _totalMarginPerc => TotalLineNoVat == 0 ? 0 : (TotalLineNoVat - TotalCost) / TotalLineNoVat;

        /// <summary>
        /// Counted quantity less stock, and its value (inventories).
        /// </summary>
        public double InventaryDifference { get; set; }

        public double InventaryDifferenceValue { get; set; }

        /// <summary>
        /// The discounts as text, applied one after the other to BaseUnitPrice: "10%+5%+2" takes
        /// 10%, then 5% of what is left, then 2. A negative term ("-2", "-3%") is an increase.
        /// </summary>
        public string DiscountApplyed { get; set; }

        /// <summary>
        /// Sets UnitPrice to BaseUnitPrice with the discounts of DiscountApplyed applied; terms
        /// that are not numbers are skipped.
        /// </summary>
        public void ApplyedDiscount()
        {
            double price = BaseUnitPrice;
            foreach (string part in (DiscountApplyed ?? "").Split('+'))
            {
                string term = part.Trim();
                bool percent = term.EndsWith("%");
                if (percent)
                {
                    term = term.TrimEnd('%').Trim();
                }

                if (double.TryParse(term, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value)
                    || double.TryParse(term, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out value))
                {
                    price -= percent ? price * value / 100 : value;
                }
            }

            UnitPrice = price;
        }

        #endregion Document wizards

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
