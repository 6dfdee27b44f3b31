namespace StandardHelper.Enum
{
    /// <summary>
    /// How a printer is reached: over the network (address and port) or by USB (its path).
    /// </summary>
    public enum PrinterConnectionType
    {
        Address,
        USB,
    }
}
