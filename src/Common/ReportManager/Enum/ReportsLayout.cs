/*
 * Names the report layouts the client can print. ReportForm turns a member into its layout file by
 * ToString, as <base path>\ReportModel\Layout\<name>.rdl, so renaming or respelling a member
 * changes the file that is looked for. The order of members carries no meaning in the code shown.
 */
namespace ReportManager.Enum
{
    /// <summary>
    /// The report layouts the client prints; each names its layout file in the layout folder.
    /// </summary>
    public enum ReportsLayout
    {
        AdvancedStatisticBuy,
        AdvancedStatisticBuyTemporaryCompare,
        AdvancedStatisticMovement,
        AdvancedStatisticMovementTemporaryCompare,
        AdvancedStatisticSell,
        AdvancedStatisticSellTemporaryCompare,
        Blank,
        BlankIntestatedA4,
        BlankIntestatedA4_2,
        CashBarrierCashFlow,
        CheckDifferences,
        CustPackingSlip,
        ItemLotsAndExpirations,
        JalbetecWorkSwapEntries,
        Payable,
        PluList,
        RatesCustomers,
        RatesSuppliers,
        Receivable,
        ReportForm,
        /// <summary>
        /// The Statistics members share their names with the row classes in Common.Model.View.
        /// </summary>
        StatisticsCash,
        StatisticsDepartments,
        StatisticsDepartmentsExtended,
        StatisticsItems,
        StatisticsSuppliersExtended,
        StatisticsVat,
        WarehouseAdjustment,
        WarehouseTransAdj
    }
}
