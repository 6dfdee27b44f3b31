namespace Common.Enum
{
    /// <summary>
    /// Whether an item is in use; the other names are the callers' names for the same states.
    /// </summary>
    public enum ItemsState
    {
        Active = 0,
        ONUSE = Active,
        Normal = Active,

        NotActive = 1,
    }
}
