namespace Common.Enum
{
    /// <summary>
    /// Where a row of a restaurant order stands in the kitchen: delivered to the table, or deleted
    /// from the order (a deleted row stays in the order's lines with this status).
    /// </summary>
    public enum RestaurantOrderRowStatus
    {
        Delivered = 1,
        RowDeleted = 2
    }
}
