namespace Common.Enum
{
    /// <summary>
    /// The symbology of a code printed for a customer or an item.
    /// </summary>
    public enum BarcodeType
    {
        EAN13,
        Code128,
        QRCode,
    }
}
