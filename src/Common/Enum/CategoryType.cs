namespace Common.Enum
{
    /// <summary>
    /// Which tree a category belongs to: the item categories (main categories and their
    /// sub-categories) or the restaurant menu categories, which also carry the kitchen printer.
    /// The other names are the callers' names for the same two trees.
    /// </summary>
    public enum CategoryType
    {
        Items = 0,
        ItemCategory = Items,
        ITEM = Items,
        Normal = Items,

        Restaurant = 1,
        RESTAURANT = Restaurant,
        MenuCategory = Restaurant,
        Kitchen = Restaurant,
    }
}
