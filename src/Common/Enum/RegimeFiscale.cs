namespace Common.Enum
{
    /// <summary>
    /// The fiscal regime a company declares in its electronic invoices (the SDI codes).
    /// </summary>
    public enum RegimeFiscale
    {
        RF01 = 1,
        RF02 = 2,
        RF04 = 4,
        RF05 = 5,
        RF06 = 6,
        RF07 = 7,
        RF08 = 8,
        RF09 = 9,
        RF10 = 10,
        RF11 = 11,
        RF12 = 12,
        RF13 = 13,
        RF14 = 14,
        RF15 = 15,
        RF16 = 16,
        RF17 = 17,
        RF18 = 18,
        RF19 = 19
    }
}
