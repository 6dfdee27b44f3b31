namespace Common.Enum
{
    /// <summary>
    /// A customer's gender; Empty when not given.
    /// </summary>
    public enum Genders
    {
        Empty,
        Male,
        Female,
    }
}
