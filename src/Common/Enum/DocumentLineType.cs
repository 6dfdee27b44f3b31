/*
 * Document line kinds, each marked with UDocLineTypesAtt: a bool first, then any document kinds
 * listed after it. The alias names carry no attribute and share the number of the kind they are
 * set to. A reader that reaches the attribute through the name of a value may land on an alias
 * with no attribute, since .NET does not say which of several equal-valued names Enum.GetName or
 * ToString returns. The numbers are given explicitly and leave gaps, so a new kind needs an unused
 * number.
 */
namespace Common.Enum
{
    /// <summary>
    /// The kind of a document line. Each kind says whether it moves an item and the kinds of
    /// document it may stand in (UDocLineTypesAtt); the names that follow a kind's own name are
    /// the other names the code calls it by.
    /// </summary>
    public enum DocumentLineType
    {
        /// <summary>
        /// Zero is also the value of any DocumentLineType field that was never set, so an unset
        /// line reads as None.
        /// </summary>
        [UDocLineTypesAtt(false)]
        None = 0,

        [UDocLineTypesAtt(true)]
        Item = 1,

        /// <summary>
        /// These six names all equal Item (1). A switch that handles Item handles them too, and two
        /// of them cannot be separate cases in one switch, because C# rejects duplicate case
        /// values.
        /// </summary>
        Items = Item,
        Row = Item,
        Rows = Item,
        Additional = Item,
        Sale_Purchase = Item,
        SuppPackingSlipRow = Item,
        /// <summary>
        /// Moves an item and lists three kinds: till sales, customer packing slips and customer
        /// invoices.
        /// </summary>
        [UDocLineTypesAtt(true, DocumentType.SellCashBarrier, DocumentType.CustPackingSlip, DocumentType.CustInvoice)]
        ItemRefund = 2,

        [UDocLineTypesAtt(true, DocumentType.SellCashBarrier)]
        WarrantyItem = 3,

        [UDocLineTypesAtt(true, DocumentType.SuppPackingSlip, DocumentType.SuppInvoice, DocumentType.CustPackingSlip, DocumentType.CustInvoice)]
        CreditedItem = 4,

        [UDocLineTypesAtt(true)]
        Free = 5,

        Sample_Free = Free,
        SellFree = Free,
        /// <summary>
        /// FreeValue and NaturaValue carry false and list only till sales.
        /// </summary>
        [UDocLineTypesAtt(false, DocumentType.SellCashBarrier)]
        FreeValue = 6,

        [UDocLineTypesAtt(false, DocumentType.SellCashBarrier)]
        NaturaValue = 7,

        [UDocLineTypesAtt(true, DocumentType.SuppPackingSlip, DocumentType.SuppInvoice, DocumentType.CustPackingSlip, DocumentType.CustInvoice)]
        Return = 8,

        SuppPackingSlipReturn = Return,
        /// <summary>
        /// The numbers jump from 8 to 10 here; 9, 12 and 13 name no kind.
        /// </summary>
        [UDocLineTypesAtt(true, DocumentType.WarehouseAdj, DocumentType.Inventory)]
        StockOut = 10,

        [UDocLineTypesAtt(true, DocumentType.SuppPackingSlip, DocumentType.SuppInvoice)]
        NoMovedConfirmedQty = 11,

        [UDocLineTypesAtt(true, DocumentType.SuppPackingSlip, DocumentType.SuppInvoice)]
        SuppPackingSlipAmendment = 14,

        [UDocLineTypesAtt(true, DocumentType.WarehouseAdj)]
        WarehouseAdjPositive = 15,

        [UDocLineTypesAtt(true, DocumentType.WarehouseAdj)]
        WarehouseAdjNegative = 16,

        [UDocLineTypesAtt(true, DocumentType.WarehouseAdj)]
        TransferAdjPositive = 17,

        [UDocLineTypesAtt(true, DocumentType.CustPackingSlip, DocumentType.CustInvoice)]
        Deal = 18,

        [UDocLineTypesAtt(true, DocumentType.CustPackingSlip, DocumentType.CustInvoice)]
        DealRefund = 19,

        [UDocLineTypesAtt(false, DocumentType.SellCashBarrier, DocumentType.CustPackingSlip, DocumentType.CustInvoice)]
        Refund = 20,

        [UDocLineTypesAtt(false, DocumentType.CustPackingSlip, DocumentType.CustInvoice)]
        DocSaleCreditNote = 21,

        [UDocLineTypesAtt(false, DocumentType.CustInvoice)]
        CustDocSaleCreditNote = 22,

        [UDocLineTypesAtt(false, DocumentType.SellCashBarrier)]
        SellCashBarrierTickets = 23,

        SellCashBarrierTicket = SellCashBarrierTickets,
        [UDocLineTypesAtt(false, DocumentType.SellCashBarrier, DocumentType.CustPackingSlip, DocumentType.CustInvoice)]
        Deposit = 24,

        [UDocLineTypesAtt(true)]
        DocumentLine = 25,

        /// <summary>
        /// The lower-case name is an alias of DocumentLine (25), not a kind of its own.
        /// </summary>
        document = DocumentLine,
        [UDocLineTypesAtt(false, DocumentType.CustPackingSlip, DocumentType.CustInvoice, DocumentType.SuppPackingSlip, DocumentType.SuppInvoice)]
        InvoiceRef = 27,

        [UDocLineTypesAtt(false, DocumentType.SuppInvoice, DocumentType.CustInvoice)]
        PackingSlip = 28,

        [UDocLineTypesAtt(false, DocumentType.SuppInvoice, DocumentType.CustInvoice)]
        Ddt = 29,

        [UDocLineTypesAtt(false, DocumentType.SuppPackingSlip, DocumentType.CustPackingSlip)]
        Order = 30,

        [UDocLineTypesAtt(false, DocumentType.SuppInvoice, DocumentType.CustInvoice)]
        OpenPackingSlip = 31,

        [UDocLineTypesAtt(false, DocumentType.SuppPackingSlip, DocumentType.CustPackingSlip)]
        OpenOrder = 32,

        [UDocLineTypesAtt(false, DocumentType.SuppPackingSlip)]
        OpenSuppQuotation = 33,

        [UDocLineTypesAtt(false, DocumentType.SuppInvoice)]
        OpenBillingOrderRcv = 34,

        [UDocLineTypesAtt(false)]
        Comment = 35,

        CommentRow = Comment,
        [UDocLineTypesAtt(false)]
        Note = 37,
        /// <summary>
        /// Both names equal Note (37), so a note, a packing slip reference and a text line cannot
        /// be told apart by value.
        /// </summary>
        PackingSlipRef = Note,
        TextLine = Note,

        [UDocLineTypesAtt(false)]
        FreeComment = 38,

        /// <summary>A line with no item that carries its own quantity and price (a switch lists it beside FreeComment).</summary>
        [UDocLineTypesAtt(false)]
        FreeLine = 62,
        /// <summary>
        /// FreeLine is declared here but numbered 62, and Enum.GetValues sorts by value, so it
        /// comes last in that list, after AInDetraibiliDa (61).
        /// </summary>
        [UDocLineTypesAtt(false)]
        CommentRowTable = 39,

        [UDocLineTypesAtt(false)]
        CommentRowRoom = 40,

        [UDocLineTypesAtt(false)]
        Header = 41,

        [UDocLineTypesAtt(false)]
        Footer = 42,

        [UDocLineTypesAtt(false)]
        Table = 44,

        [UDocLineTypesAtt(false)]
        Labels = 45,

        [UDocLineTypesAtt(false, DocumentType.SuppPackingSlip, DocumentType.SuppInvoice, DocumentType.CustPackingSlip, DocumentType.CustInvoice)]
        Markup = 46,

        /// <summary>
        /// Discount, DiscountAmount and DiscountPercentage also list till sales; DiscountOnAmount,
        /// which follows, lists only the four packing slip and invoice kinds.
        /// </summary>
        [UDocLineTypesAtt(false, DocumentType.SuppPackingSlip, DocumentType.SuppInvoice, DocumentType.CustPackingSlip, DocumentType.CustInvoice, DocumentType.SellCashBarrier)]
        Discount = 47,

        [UDocLineTypesAtt(false, DocumentType.SuppPackingSlip, DocumentType.SuppInvoice, DocumentType.CustPackingSlip, DocumentType.CustInvoice, DocumentType.SellCashBarrier)]
        DiscountAmount = 48,

        [UDocLineTypesAtt(false, DocumentType.SuppPackingSlip, DocumentType.SuppInvoice, DocumentType.CustPackingSlip, DocumentType.CustInvoice, DocumentType.SellCashBarrier)]
        DiscountPercentage = 49,

        [UDocLineTypesAtt(false, DocumentType.SuppPackingSlip, DocumentType.SuppInvoice, DocumentType.CustPackingSlip, DocumentType.CustInvoice)]
        DiscountOnAmount = 50,

        [UDocLineTypesAtt(false, DocumentType.SuppInvoice, DocumentType.CustInvoice)]
        Debit = 51,

        [UDocLineTypesAtt(false, DocumentType.SuppInvoice, DocumentType.CustInvoice)]
        Credit = 52,

        [UDocLineTypesAtt(false, DocumentType.SuppInvoice, DocumentType.CustInvoice)]
        Credit_Rebate = 53,

        [UDocLineTypesAtt(false, DocumentType.SuppPackingSlip, DocumentType.SuppInvoice)]
        AddOnCost = 55,
        /// <summary>
        /// These three names equal AddOnCost (55). AInDetraibiliDa further down is a separate kind
        /// (61) that lists only supplier invoices.
        /// </summary>
        Charges_Expenses = AddOnCost,
        OffBalance = AddOnCost,
        AInDetraibiliVerso = AddOnCost,

        [UDocLineTypesAtt(false, DocumentType.SuppPackingSlip, DocumentType.SuppInvoice, DocumentType.CustPackingSlip, DocumentType.CustInvoice)]
        Service = 57,

        [UDocLineTypesAtt(false, DocumentType.SuppInvoice, DocumentType.CustInvoice)]
        CreditOffBalance = 59,

        [UDocLineTypesAtt(false, DocumentType.SuppInvoice)]
        AInDetraibiliDa = 61,
    }
}
