using System;

namespace StandardHelper.Enum
{
    /// <summary>
    /// What an operator may do at the cash desk, one bit each. The first commit names no
    /// privilege, so none is listed yet.
    /// </summary>
    [Flags]
    public enum CashPriviledge
    {
    }
}
