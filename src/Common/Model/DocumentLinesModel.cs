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

        private const string IaToCheck = "[IA da verificare] ";
        private const string IaChecked = "[IA verificata] ";

        /// <summary>
        /// The line was read from a document by the assistant: its Info starts with the reading's
        /// tag ("[IA da verificare] " or "[IA verificata] ") and the reason follows it, so the state
        /// is saved with the line.
        /// </summary>
        public bool _iaLetta => Info != null && (Info.StartsWith(IaToCheck) || Info.StartsWith(IaChecked));

        /// <summary>
        /// Why the assistant's reading of the line needs checking (the text after the tag); empty when it does not.
        /// </summary>
        public string _iaMotivo
        {
            get { return _iaLetta ? Info.Substring(_iaVerificata ? IaChecked.Length : IaToCheck.Length) : ""; }
            set
            {
                if (_iaLetta)
                {
                    Info = (_iaVerificata ? IaChecked : IaToCheck) + value;
                }
            }
        }

        /// <summary>
        /// The user has checked the line (the tag becomes "[IA verificata] ").
        /// </summary>
        public bool _iaVerificata
        {
            get { return Info != null && Info.StartsWith(IaChecked); }
            set
            {
                if (_iaLetta && value != _iaVerificata)
                {
                    Info = (value ? IaChecked : IaToCheck) + _iaMotivo;
                }
            }
        }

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
        /// The item's sell price, shown beside the line's own price; null when not read.
        /// </summary>
        public double? _sellPrice { get; set; }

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

        /// <summary>
        /// The supplier reference the line's item was taken from; null when none.
        /// </summary>
        public long? ItemReferenceId { get; set; }

        /// <summary>
        /// The document a reference line points at (a packing slip of an invoice); null otherwise.
        /// </summary>
        public DocumentsModel DocumentRef { get; set; }

        /// <summary>
        /// The code in the line's Reference column: the code of the stored document it points at,
        /// else the supplier's code of its item (or the typed text of a note).
        /// </summary>
        public string _referenceCode
        {
            get { return DocumentRef != null && DocumentRef.ID != 0 ? DocumentRef.DocumentCode : ItemReference; }
            set { ItemReference = value; }
        }

        /// <summary>
        /// The price of the last purchase of the item from the supplier; null when not known.
        /// </summary>
        public double? _lastCost { get; set; }

        /// <summary>
        /// The line points at a packing slip.
        /// </summary>
        public bool _isPackingSlip => DocLineType == Common.Enum.DocumentLineType.PackingSlipRef || DocLineType == Common.Enum.DocumentLineType.PackingSlip
            || DocLineType == Common.Enum.DocumentLineType.Ddt || DocLineType == Common.Enum.DocumentLineType.OpenPackingSlip;

        /// <summary>
        /// The line is of an item kind (its type's IsItemsType).
        /// </summary>
        public bool _isItem => Common.Helper.EnumHelper.GetUDocLineTypesAtt(DocLineType)?.IsItemsType ?? false;

        /// <summary>
        /// The mark-up of the sell price without VAT on the line's unit price, as a fraction (0.3 is
        /// 30%); 0 while either is missing.
        /// </summary>
        public double MarkUpPerc => UnitPrice > 0 && (_sellPrice ?? 0) > 0 ? (_sellPrice.Value / (1 + VatValue) - UnitPrice) / UnitPrice : 0;

        /// <summary>
        /// The unit price is above the last cost.
        /// </summary>
        public bool _alertCost => (_lastCost ?? 0) > 0 && UnitPrice > _lastCost.Value;

        /// <summary>
        /// The sell price without VAT does not cover the unit price.
        /// </summary>
        public bool _alertPrice => UnitPrice > 0 && (_sellPrice ?? 0) > 0 && _sellPrice.Value / (1 + VatValue) <= UnitPrice;

        /// <summary>
        /// True when discount is empty or is terms joined by "+", each a number ("." decimals)
        /// optionally followed by "%": the form DiscountApplyed takes.
        /// </summary>
        public static bool AppliedDiscountValidation(string discount)
        {
            if (string.IsNullOrWhiteSpace(discount))
            {
                return true;
            }
            foreach (string part in discount.Split('+'))
            {
                string term = part.Trim();
                if (term.EndsWith("%"))
                {
                    term = term.Substring(0, term.Length - 1).Trim();
                }
                if (!double.TryParse(term, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _))
                {
                    return false;
                }
            }
            return true;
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
