namespace Common.Enum
{
    public enum ItemsType
    {
        Standard = 0,
        /// <summary>
        /// An item sold in variants (for example colour and size); its stock is kept per variant.
        /// </summary>
        VARIANT,
        Variant = VARIANT,
        MultiVariantItem = VARIANT,

        /// <summary>
        /// A product made by the company.
        /// </summary>
        Product = 2,

        /// <summary>
        /// An item made from a bill of materials.
        /// </summary>
        Material = 3,
        Kit = Material,

        Service = 4,

        /// <summary>
        /// An item whose cost is valued by a cost enhancement method.
        /// </summary>
        VariantItem = 5,

        /// <summary>
        /// A dish of the restaurant menu.
        /// </summary>
        RESTAURANT = 6,
        DinningItem = RESTAURANT,
        Menu = RESTAURANT,

        GOODSRESALE = Standard,
        Storable = Standard,
    }
}
