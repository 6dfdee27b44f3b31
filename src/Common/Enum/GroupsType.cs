namespace Common.Enum
{
    /// <summary>
    /// What a group gathers: items, suppliers, customers, price lists, or the items a selection
    /// promotion applies to.
    /// </summary>
    public enum GroupsType
    {
        ProductGroup = 0,
        SupplierGroup,
        ClientGroup,
        PriceListGroup,
        SELECTION_GROUP,

        // The name the home page uses.
        Item = ProductGroup,
    }
}
