namespace Common.Enum
{
    /// <summary>
    /// The statistics of the till sales that the sales list exports.
    /// </summary>
    public enum StatisticType
    {
        Items = 1,
        Departments = 2,
        DepartmentsExtended = 3,
        SuppliersExtended = 4,
        CashExtended = 5,
        Vat = 6,
    }
}
