/*
 * Gives each report data set name an enum member, listed in ordinal name order, so a data source
 * is added under the member's name.
 */
namespace ReportManager.Enum
{
    /// <summary>
    /// The data sets of the report layouts; a data source is added under its data set's name.
    /// </summary>
    public enum Datasets
    {
        /// <summary>
        /// Members have no explicit values, so each one's number is its position from zero, and
        /// inserting a member shifts every later number.
        /// </summary>
        AdvanceStatisticReportBuy,
        AdvanceStatisticReportFilter,
        AdvanceStatisticReportMovement,
        AdvanceStatisticReportSell,
        CashBarrierCashFlowReportModel,
        CheckDifferences,
        DSDocumentLines,
        DSDocuments,
        DataSet_CustomerReport,
        DataSet_DocumentLinesReport,
        DataSet_DocumentVatsReport,
        DataSet_DocumentsReport,
        /// <summary>
        /// The name must match the layout's data set exactly, so near-twins such as DataSet_Owner
        /// and Owner are separate entries.
        /// </summary>
        DataSet_OtherLocation,
        DataSet_Owner,
        Documents,
        DocumentsLines,
        DocumentsVats,
        ItemListLine,
        ItemLotsAndExpirations,
        OtherLocation,
        Owner,
        PluReportModel,
        RatesCustomers,
        RatesSuppliers,
        ReportPaymentLineModel,
        ReportPaymentModel,
        ReportsDataDocumentLinesReportModel,
        ReportsDataDocumentsReportModel,
        StatisticsItems,
        Suppliers
    }
}
