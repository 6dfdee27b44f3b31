namespace Common.Enum
{
    /// <summary>
    /// Where the rows of the import buffer come from. The names that follow a kind's own name
    /// are the other names the code calls it by.
    /// </summary>
    public enum ImportType
    {
        Items = 1,
        Barcodes = 2,
        Documents = 3,
        Promos = 4,
        Promo = Promos,
        TerminalReceipt = 5,
        TerminalInventory = 6,
        Inventary = TerminalInventory,
        TerminalTransfer = 7,
        TerminalOrder = 8,
        Orders = TerminalOrder,
        SuppPackSlip = 9,
        PackingSlip = 10,
        ConsignmentAccountingBuffer = 11,
        ImportedWizarWarehouseAdj = 12,
        MobileImportItemList = 13,
        ItemList = MobileImportItemList,
        MobileToBuffer = 14,
        ImportOrder = 15,
    }
}
