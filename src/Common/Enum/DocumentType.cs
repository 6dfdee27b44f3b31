namespace Common.Enum
{
    /// <summary>
    /// The kind of a document. Each kind carries the numeration series its codes come from;
    /// the names that follow a kind's own name are the other names the code calls it by.
    /// </summary>
    public enum DocumentType
    {
        [DocumentType(NumerationType.Inventary)]
        Inventory = 1,
        Inventary = Inventory,
        InternalRequirement = Inventory,

        [DocumentType(NumerationType.SuppPackingSlip)]
        SuppPackingSlip = 2,
        SupplierPackingSlip = SuppPackingSlip,
        DDT_Purchase = SuppPackingSlip,

        [DocumentType(NumerationType.SuppInvoice)]
        SuppInvoice = 3,
        SupplierInvoice = SuppInvoice,
        Purchase_Invoices = SuppInvoice,

        [DocumentType(NumerationType.CustPackingSlip)]
        CustPackingSlip = 4,
        CustomerPackingSlip = CustPackingSlip,

        [DocumentType(NumerationType.CustInvoice)]
        CustInvoice = 5,
        CustomerInvoice = CustInvoice,

        [DocumentType(NumerationType.Adjustment)]
        WarehouseAdj = 6,
        WarehouseAdjument = WarehouseAdj,

        /// <summary>
        /// The sales at the till: the tickets of the cash barriers.
        /// </summary>
        [DocumentType(NumerationType.SellCash)]
        SellCashBarrier = 7,
        SELLCASHBARRIER = SellCashBarrier,
        CashBarrier = SellCashBarrier,
        SellCash = SellCashBarrier,
        SellTicket = SellCashBarrier,
        SellInvoice = SellCashBarrier,

        [DocumentType(NumerationType.CashTransaction)]
        CashMovement = 9,

        [DocumentType(NumerationType.Document)]
        AccountPayable = 10,

        [DocumentType(NumerationType.SalesOrder)]
        SaleOrder = 11,

        [DocumentType(NumerationType.Number)]
        EsitoScarico = 12,

        [DocumentType(NumerationType.Order)]
        DocRestaurantTicket = 13,
    }
}
