namespace Common.Enum
{
    /// <summary>
    /// A user's rights, from the least to the most; callers compare levels with &gt;=.
    /// </summary>
    public enum UserLevel
    {
        Operator = 0,
        View = 1,
        All = 2,
        Administrator = 3,
        Admin = Administrator,
    }
}
