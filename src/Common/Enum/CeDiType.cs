namespace Common.Enum
{
    /// <summary>
    /// Where the server takes its imports from (the distribution centre's system or a device), and
    /// the kind of client that logs in.
    /// </summary>
    public enum CeDiType
    {
        None = 0,
        CDS,
        CRAI,
        Device,
        Ergon,
        LR,
        LR_Server = LR,
        SISA,
        AndroidClient,
        pda,

        /// <summary>
        /// The distribution centre's SISA system, reached through Winasit.
        /// </summary>
        SISA_Winasit,
    }
}
