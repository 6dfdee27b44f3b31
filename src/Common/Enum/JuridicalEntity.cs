namespace Common.Enum
{
    /// <summary>
    /// The legal form of a customer.
    /// </summary>
    public enum JuridicalEntity
    {
        Person,
        Company,
    }
}
