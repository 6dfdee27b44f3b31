/*
 * Keys of the cash-desk settings, in two groups: the RT entries first, then the POS entries.
 */
namespace StandardHelper.Enum
{
    public enum CashSetting
    {
        RTMODEL,
        RTIP,
        RTPORT,
        RTWITHCASHDRAWER,
        POSENABLED,
        POSTYPE,
        POSIP,
        POSPORT,
        POSIDTERMINAL,
        POSIDCASH,
        POSEXTERNALTICKET,
        POSTIMEOUT,
    }
}
