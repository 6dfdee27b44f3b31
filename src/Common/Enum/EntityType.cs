namespace Common.Enum
{
    /// <summary>
    /// The kind of record a slave-server assignment is for.
    /// </summary>
    public enum EntityType
    {
        VATS,
        Warehouses,
        /// <summary>
        /// Users.
        /// </summary>
        arcTire,
        TicketsType,
    }
}
