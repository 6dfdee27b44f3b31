namespace Common.Enum
{
    /// <summary>
    /// The kind of server the client is connected to (the login token's ServerType) or that a
    /// configuration or a slave entry describes. Stored as its integer value; Both is 2, the value
    /// the slave lists exclude. The upper-case and short names the callers use are aliases of
    /// one member each.
    /// </summary>
    public enum ServerType
    {
        Server = 0,
        Cash = 1,
        Both = 2,
        Master = 3,
        Slave = 4,
        HeadOffice = 5,
        CloudServer = 6,
        Development = 7,
        LOCAL = 8,
        LABELSLAVE = 9,
        UFF = 10,
        OperatorCash = 11,
        Salumeria = 12,
        Export = 13,

        MASTER = Master,
        HO = HeadOffice,
        Mother = HeadOffice,
        CLOUD = CloudServer,
        CLOUD_SERVER = CloudServer,
        DevServer = Development
    }
}
