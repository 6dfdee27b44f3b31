using System;

namespace Common.Enum
{
    /// <summary>
    /// The columns of a document list, as flags a GenericFilter carries.
    /// </summary>
    [Flags]
    public enum ShowColumn
    {
        None = 0,
        InventaryNumeration = 1,
        InventaryWarehouse = 2,
        ChkConfirmed = 4,
        ChkClosed = 8,
        IsPartialInventory = 16,
    }
}
