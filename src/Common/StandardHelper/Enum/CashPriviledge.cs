using System;

namespace StandardHelper.Enum
{
    /// <summary>
    /// What an operator may do at the cash desk, one bit each. No caller names a
    /// privilege, so none is listed.
    /// </summary>
    [Flags]
    public enum CashPriviledge
    {
    }
}
