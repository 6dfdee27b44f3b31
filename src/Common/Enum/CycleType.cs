namespace Common.Enum
{
    /// <summary>
    /// The side of the business a rate, payment or ledger page is for: the customers (active cycle, sales) or the suppliers (passive cycle, purchases).
    /// </summary>
    public enum CycleType
    {
        Active,
        Passive,
        CUSTOMER = Active,
        Customer = Active,
        Cliente = Active,
        SUPPLIER = Passive,
        Supplier = Passive,
        Fornitore = Passive,
    }
}
