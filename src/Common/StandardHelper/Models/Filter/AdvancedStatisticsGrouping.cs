namespace StandardHelper.Models.Filter
{
    /// <summary>
    /// What an advanced statistic groups its rows by; the *Elements groupings of a scheduled report pick the elements of one kind.
    /// </summary>
    public enum AdvancedStatisticsGrouping
    {
        None,
        Department,
        Categories,
        VatCodes,
        Brands,
        ItemElements,
        BrandElements,
        CategoryElements,
        CustomerElements,
        DepartmentElements,
        SupplierElements,
        VatElements,
        WarehouseElements
    }
}
