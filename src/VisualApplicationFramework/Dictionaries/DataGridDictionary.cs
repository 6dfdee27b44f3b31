using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for grids; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style of a key. 0 (default) is the plain look; a key without a style of its own is 0 too.
    /// </summary>
    [Flags]
    public enum DataGridDictionary
    {
        DataGrid01 = 0,
        NORMAL = 0,

        // Keys without a style of their own: the plain look.
        OperationRow = 0,
        AddRemove = 0,
        DataGridWizardWithColumnWidth = 0,
        For_AncestralListe = 0,
        Complete = 0,
        Detail = 0,
        DetailStandard = 0,
        GENERIC_AUTO_GENERATE_COLUMNS = 0,
        NewLineForDelete = 0,
        Standard = 0,
        TabPageShowMaxHeightClientAreaDefault = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        ForSelectNoHeader = 0,
        Standard_NoStarColumns = 0,
        TabContentDefaultMargin = 0,

        // Keys of the server configuration, scheduled execution, statistics, alerts and AI pages.
        ViewSaleDocumentInvoice = 0,
        ReadOnly = 0,

        // Keys of the home page (no style of their own).
        General = 0,
    }
}
