namespace Common.Enum
{
    public enum ItemsType
    {
        Standard = 0,
        /// <summary>
        /// An item sold in variants (for example colour and size); its stock is kept per variant.
        /// </summary>
        VARIANT,
    }
}
