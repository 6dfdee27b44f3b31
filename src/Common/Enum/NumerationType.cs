namespace Common.Enum
{
    /// <summary>
    /// The series a numeration (code prefix and counter) belongs to. The names that follow a
    /// series' own name are the other names the code calls it by.
    /// </summary>
    public enum NumerationType
    {
        No = 0,
        Number = 1,
        Item = 2,
        ITEMS = Item,
        ItemList = 3,
        ITEMLIST = ItemList,
        ItemLists = ItemList,
        ItemVariant = 4,
        ITEMVARIANT = ItemVariant,
        GroupCode = 5,
        SellPromo = 6,
        SELLPROMO = SellPromo,
        Order = 7,
        Orders = Order,
        ORDR = Order,
        SalesOrder = 8,
        Inventary = 9,
        InventoryOperation = 10,
        SuppPackingSlip = 11,
        DocSuppPackingSlip = SuppPackingSlip,
        DDT = SuppPackingSlip,
        SuppInvoice = 12,
        CustPackingSlip = 13,
        CustInvoice = 14,
        Adjustment = 15,
        WarehouseAdjustments = Adjustment,
        SellCash = 16,
        Document = 17,
        Customer_Payment = 18,
        Supplier_Payment = 19,
        DocRestaurantIngredients = 20,
        Sale = 21,
        SalesEntryReturn = 22,
        StockEntry = 23,
        Consumption = 24,
        Regulation = 25,
        Waste = 26,
        Transfer = 27,
        CashEntry = 28,
        CashTransaction = 29,
    }
}
