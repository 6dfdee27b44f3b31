namespace Common.Enum
{
    /// <summary>
    /// How an item's cost is valued: not at all, at a fixed cost, with a reload percentage on the
    /// cost, as a percentage of the cost, or from a margin percentage. The other names are the
    /// callers' names for the same methods.
    /// </summary>
    public enum CostEnhancement
    {
        NULL = 0,
        NO = NULL,

        FIX_COST = 1,
        FIXCOST = FIX_COST,

        RELOAD_COST = 2,
        RELOAD = RELOAD_COST,

        COST = 3,
        COSTPERC = COST,

        MARGIN = 4,
        PERCMARGIN = MARGIN,
    }
}
