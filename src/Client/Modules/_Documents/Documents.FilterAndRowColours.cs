/*
 * Builds document search filters from the page's input controls and colours data grid rows by
 * document state. Each filter method discards the filter it receives through ref and writes back a
 * new DocumentsFilter for the current _documentType, filled from the same shared controls plus one
 * field particular to that document kind. The three row methods take a GlobalProperty and return a
 * LoadingRow handler that holds it, so the brushes are read again for every row as it loads.
 */
using Common.GlobalProperties;
using Common.Model;
using Common.Model.Filter;
using Microsoft.Win32;
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common.Helper.Extention;

namespace Client.Modules._Documents
{
    /// <summary>
    /// Interaction logic for Documents.xaml
    /// </summary>
    public partial class Documents : VisualApplicationFramework.PageAncestralNavigator
    {
        #region Filter Methods

        /// <summary>
        /// Builds the general filter, which adds customer and association state to the fields
        /// common to all variants.
        /// </summary>
        private void filterControl_FilterReceived(ref DocumentsFilter filter)
        {
            // Replacing the reference, rather than editing the caller's object, means nothing set
            // earlier on the incoming filter survives.
            filter = new DocumentsFilter(doDefault: false, documents: _documentType);

            filter.DocumentCode = _txtDocumentCode?.Text;
            // Combo selections pass through ToIntOrNull, and the null-conditional chain leaves the
            // id null when the control or its selection is null.
            filter.WarehouseId = _cmbWarehouse?.SelectedValue?.ToIntOrNull();
            filter.CustomerId = _cmbCustomer?.SelectedValue?.ToIntOrNull();
            filter.FromDate = _dtpDateFrom?.SelectedDate;
            filter.ToDate = _dtpDateTo?.SelectedDate;
            filter.Confirmed = _chkConfirmed?.IsChecked;
            filter.Closed = _chkClose?.IsChecked;
            filter.Associated = _chkAssociated.IsChecked;
            filter.NumerationID = _cmbNumeration?.SelectedValue?.ToIntOrNull();
        }

        /// <summary>
        /// Inventory variant, with no customer or supplier, adding the partial inventory flag.
        /// </summary>
        private void filterControl_InventoryFilterReceived(ref DocumentsFilter filter)
        {
            filter = new DocumentsFilter(doDefault: false, documents: _documentType);

            filter.DocumentCode = _txtDocumentCode?.Text;
            filter.WarehouseId = _cmbWarehouse?.SelectedValue?.ToIntOrNull();
            filter.FromDate = _dtpDateFrom?.SelectedDate;
            filter.ToDate = _dtpDateTo?.SelectedDate;
            filter.Confirmed = _chkConfirmed?.IsChecked;
            filter.Closed = _chkClose?.IsChecked;
            filter.PartialInventory = _chkPartialInventory.IsChecked;
            filter.NumerationID = _cmbNumeration?.SelectedValue?.ToIntOrNull();
        }

        /// <summary>
        /// Variant that adds the reverted flag to the shared fields.
        /// </summary>
        private void filterControl_RevertedFilterReceived(ref DocumentsFilter filter)
        {
            filter = new DocumentsFilter(doDefault: false, documents: _documentType);

            filter.DocumentCode = _txtDocumentCode?.Text;
            filter.WarehouseId = _cmbWarehouse?.SelectedValue?.ToIntOrNull();
            filter.FromDate = _dtpDateFrom?.SelectedDate;
            filter.ToDate = _dtpDateTo?.SelectedDate;
            filter.Confirmed = _chkConfirmed?.IsChecked;
            filter.Closed = _chkClose?.IsChecked;
            filter.Reverted = _chkReverted?.IsChecked;
            filter.NumerationID = _cmbNumeration?.SelectedValue?.ToIntOrNull();
        }

        /// <summary>
        /// Supplier variant, using the supplier combo in place of customer and adding the paid
        /// flag.
        /// </summary>
        private void filterControl_SupplierFilterReceived(ref DocumentsFilter filter)
        {
            filter = new DocumentsFilter(doDefault: false, documents: _documentType);

            filter.DocumentCode = _txtDocumentCode?.Text;
            filter.WarehouseId = _cmbWarehouse?.SelectedValue?.ToIntOrNull();
            filter.SupplierId = _cmbSupplier?.SelectedValue?.ToIntOrNull();
            filter.FromDate = _dtpDateFrom?.SelectedDate;
            filter.ToDate = _dtpDateTo?.SelectedDate;
            filter.Confirmed = _chkConfirmed?.IsChecked;
            filter.Closed = _chkClose?.IsChecked;
            filter.Paid = _chkPaid.IsChecked;
            filter.NumerationID = _cmbNumeration?.SelectedValue?.ToIntOrNull();
        }

        #endregion

        #region datagrid_LoadingRow

        /// <summary>
        /// The returned handler checks the states in a fixed order, and the first one that fails
        /// picks the brush. For example, a confirmed but unclosed row gets LineConfirmNotClose even
        /// if it is unpaid.
        /// </summary>
        private EventHandler<DataGridRowEventArgs> datagrid_SellReturn_LoadingRow(GlobalProperty gp)
        {
            return (sender, e) =>
            {
                // Rows whose item is not a DocumentsModel keep whatever background they already
                // have.
                if (e.Row.Item is DocumentsModel model)
                {
                    // Unconfirmed wins over all other states, so an unconfirmed row shows
                    // LineNotConfirm even when closed or paid.
                    if (!model.Confirmed)
                        e.Row.Background = (Brush)gp.LineNotConfirm;

                    else if (!model.Closed)
                        e.Row.Background = (Brush)gp.LineConfirmNotClose;

                    else if (!model.Paid)
                        e.Row.Background = (Brush)gp.LineNotPaid;

                    else if (model.Paid && model.Closed && model.Confirmed)
                        e.Row.Background = (Brush)gp.LineConfirmedAndClose;
                }
            };
        }

        /// <summary>
        /// Same priority order as the sell return handler: not confirmed, then not closed, then not
        /// paid, then fully settled.
        /// </summary>
        private EventHandler<DataGridRowEventArgs> datagrid_Receipt_LoadingRow(GlobalProperty gp)
        {
            return (sender, e) =>
            {
                if (e.Row.Item is DocumentsModel model)
                {
                    if (!model.Confirmed)
                        e.Row.Background = (Brush)gp.LineNotConfirm;

                    else if (!model.Closed)
                        e.Row.Background = (Brush)gp.LineConfirmNotClose;

                    else if (!model.Paid)
                        e.Row.Background = (Brush)gp.LineNotPaid;

                    else if (model.Paid && model.Closed && model.Confirmed)
                        e.Row.Background = (Brush)gp.LineConfirmedAndClose;

                }
            };
        }

        /// <summary>
        /// Has no paid step, so a confirmed and closed row gets LineConfirmedAndClose whatever its
        /// payment state.
        /// </summary>
        private EventHandler<DataGridRowEventArgs> datagrid_ReceiptUnit_LoadingRow(GlobalProperty gp)
        {
            return (sender, e) =>
            {
                if (e.Row.Item is DocumentsModel model)
                {
                    // Reverted is checked first, so a reverted row shows LineReverted even if it
                    // is also unconfirmed or closed.
                    if (model.Reverted)
                        e.Row.Background = gp.LineReverted;

                    else if (!model.Confirmed)
                        e.Row.Background = (Brush)gp.LineNotConfirm;

                    else if (!model.Closed)
                        e.Row.Background = (Brush)gp.LineConfirmNotClose;

                    else if (model.Closed && model.Confirmed)
                        e.Row.Background = (Brush)gp.LineConfirmedAndClose;

                }
            };
        }
        #endregion

    }
}
