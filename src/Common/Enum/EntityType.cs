namespace Common.Enum
{
    /// <summary>
    /// The kind of record a slave-server assignment is for.
    /// </summary>
    public enum EntityType
    {
        VATS,
        Warehouses,
        /// <summary>
        /// Users.
        /// </summary>
        arcTire,
        TicketsType,
        CUSTOMERS,
        Supplier,
        /// <summary>
        /// Sale and purchase promotions.
        /// </summary>
        TableSellpromo,
        RestaurantIngredient,
        PaymentMethods,
        PAYMENT_TYPE,
        POS_PriceGroups,
        Department,
        CashCategory,
        CashBarrier,
        Balances,
        Item,
    }
}
