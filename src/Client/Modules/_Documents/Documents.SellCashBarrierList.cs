/*
 * Defines the sell-cash-barrier view of the Documents page. It lays out the grid columns and
 * colours each row by document state. It builds the search filter from the page's filter controls
 * and handles add, edit, delete, bulk delete and revert for these documents. Each change goes
 * through _service and then refreshes the grid, either with _virtualNavigator.Refresh on the
 * dispatcher or with Search. Add and edit open Wizard_SellCashBarrier through ShowWindows, keyed
 * by document ID. Any filter control may be null, so every read or reset of one is null-guarded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Microsoft.Win32;
using Common.Model;
using Common.Model.Filter;
using NerpLabels._Labels;
using Common;
using CR_ClientManagerService;
using Common.GlobalProperties;
using Common.Helper.Extention;
using System.Data;
using StandardHelper.Helper;
using Client.Services;
using System.Windows.Markup;

namespace Client.Modules._Documents
{
    public partial class Documents : PageAncestralNavigator, IComponentConnector
    {
        #region SellCashBarrier
        /// <summary>
        /// Columns are added in display order. The first is a 30-pixel selection checkbox wired to
        /// SelectorHandler; the rest use a star width of 1, so they share the remaining width
        /// equally.
        /// </summary>
        private void InitColumnsBindingSellCashBarrier(DataGridCustom gridView)
        {
            Common.MessageDictionary.MessageDictonaryManager manager = Common.MessageDictionary.MessageDictonaryManager.Instance();
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom(nameof(DocumentsModel.Selected), "", new System.Windows.Controls.DataGridLength(30, System.Windows.Controls.DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));

            // Plain text columns pass an empty format string; dated and money columns below pass a
            // format from LR_StringFormat instead.
            var col = new DataGridColumnTxt(nameof(DocumentsModel.DocumentCode), Labels.DocumentCode, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, "");
            gridView.Columns.Add(col);

            // The date column shows values in the YearMonthDay format rather than the default date
            // text.
            var col01 = new DataGridColumnTxt(nameof(DocumentsModel.Date), Labels.Date, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.YearMonthDay);

            gridView.Columns.Add(col01);
            gridView.Columns.Add(new DataGridColumnTxt(nameof(DocumentsModel._WarehouseLocal), Labels.Warehouse, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(DocumentsModel.TotalItems), Labels.TotalItem, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(DocumentsModel.TotalRow), Labels.TotalRow, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(DocumentsModel.AvgBag), Labels.AvgBag, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, ""));
            // Money columns, such as average ticket, discount, total and cost, all use the
            // CurrencyDateGridColumn format.
            gridView.Columns.Add(new DataGridColumnTxt(nameof(DocumentsModel.AvgTicket), Labels.AvgTicket, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(DocumentsModel.TotalDiscount), Labels.TotalDiscount, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(DocumentsModel.Total), Labels.Total, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(DocumentsModel.TotalCost), Labels.TotalCost, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn));
            // The margin fields are bound by a path read from a lambda, not by nameof, with
            // currency format here and percentage format on the next column.
            gridView.Columns.Add(new DataGridColumnTxt(Binding.Path.GetPath<DocumentsModel>(d => d._totalMargin), Labels.TotalMargin, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn));
            gridView.Columns.Add(new DataGridColumnTxt(Binding.Path.GetPath<DocumentsModel>(d => d._totalMarginPerc), Labels.TotalMarginPerc, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.Percentage));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(DocumentsModel.Info), Labels.Info, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, ""));
            // The Sended, Confirmed and Closed checkbox columns get a null handler, unlike the
            // selection column, which passes SelectorHandler.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom(nameof(DocumentsModel.Sended), Labels.Sended, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, false, gridView, null));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom(nameof(DocumentsModel.Confirmed), Labels.Confirmed, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, false, gridView, null));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom(nameof(DocumentsModel.Closed), Labels.Closed, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, false, gridView, null));

            // The edit button's width is measured from a TextBlock holding "Edit", so the column
            // fits that text.
            var cmdEdit = new DataGridColumnButtonCustom
            (
               Labels.Zoom_Img,
               StandardHelper.Helper.GUIHelper.GetWidhtOfTextBlock(new TextBlock() { Text = "Edit" }),
               ButtonDictionary.OpenWindow, false, null, null, null,
               Labels.Edit
           );
            // The column is kept in _btnEditRow, and its OnClick is hooked through that field
            // after it is added to the grid.
            _btnEditRow = cmdEdit;

            gridView.Columns.Add(_btnEditRow);
            // Clicks on a row's edit button go to btnEditRow.
            _btnEditRow.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnEditRow);
            //Delete Column
            var cmdDelete = new DataGridColumnButtonCustom
            (
               Labels.Delete_Img,
               StandardHelper.Helper.GUIHelper.GetWidhtOfTextBlock(new TextBlock() { Text = "Delete" }),
               ButtonDictionary.OpenWindow, false, nameof(DocumentsModel.Confirmed), Button.VisibilityProperty, new Common.BindingConverter.BindConvBoolToVisibility(true),
           Labels.Delete
           );
            // The delete button binds its Visibility to the row's Confirmed value through
            // BindConvBoolToVisibility(true), so whether it shows follows each row's confirmation
            // state.
            _btnDeleteRow = cmdDelete;
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnDeleteRow);

            // gp is read once and captured by the LoadingRow handler below, so every row uses the
            // same brushes.
            GlobalProperty gp = GlobalProperty.Instance();
            {
                // LoadingRow fires whenever the grid prepares a row for display, so the background
                // is set again each time. Reverted is tested first and wins: a reverted,
                // unconfirmed item gets LineReverted. For a non-reverted item one of the three
                // later branches always matches, because the last one is reached only when
                // Confirmed and Closed are both true.
                gridView.LoadingRow += (sender, e) =>
                {
                    var item = e.Row.Item as DocumentsModel;
                    // Rows whose item is not a DocumentsModel keep their default background.
                    if (item is null) return;

                    if (item.Reverted)
                    {
                        e.Row.Background = gp.LineReverted;
                    }
                    else if (!item.Confirmed)
                    {
                        e.Row.Background = gp.LineNotConfirm;
                    }
                    else if (!item.Closed)
                    {
                        e.Row.Background = gp.LineConfirmNotClose;
                    }
                    else if (item.Closed && item.Confirmed)
                    {
                        e.Row.Background = gp.LineConfirmedAndClose;
                    }
                };
            }
        }

        /// <summary>
        /// Revert flow: ask for confirmation, refuse documents that are not confirmed, then call
        /// the service for the single current item.
        /// </summary>
        private void btnRevertSellCashBarrier()
        {
            if (!PopUp.ShowConfirm(Labels.ConfirmRevertObject)) return;

            // If CurrentItem is null, nothing happens after the confirmation.
            DocumentsModel documentsModel = _virtualNavigator.CurrentItem;

            if (documentsModel != null && !documentsModel.Confirmed)
            {
                // Only confirmed documents may be reverted; an unconfirmed one gets a message and
                // the method stops.
                new PopUp(TypePopUp.OK, Labels.ImpossibleRevertObject, this, TextBlockDictionary.Default, LabelDictionary.Empty, WindowsDictionary.Default).ShowEx();
                return;
            }
            if (documentsModel != null)
            {
                // The service takes an array of IDs, so the single document is wrapped in a
                // one-element array.
                var response = _service.RevertDocuments(new long[] { documentsModel.ID });
                if (response.Result)
                {
                    // The refresh is posted to the UI dispatcher from a pool thread with
                    // BeginInvoke, so this method returns without waiting for the grid to reload.
                    Task.Run(delegate
                    {
                        Dispatcher.BeginInvoke(new Action(delegate { _virtualNavigator.Refresh(); }));
                    });
                }
                else new PopUp(TypePopUp.OK, Labels.ImpossibleRevertObject, this, TextBlockDictionary.Default, LabelDictionary.Empty, WindowsDictionary.Default).ShowEx();
            }
        }

        /// <summary>
        /// Delete flow for the current row: a generic delete prompt for one item, a block on
        /// confirmed or closed documents, then a second yes/no prompt before the service call.
        /// </summary>
        private void btnDeleteSellCashBarrier()
        {
            if (!PopUp.ShowConfirmDelete(1)) return;

            DocumentsModel documentsModel = _virtualNavigator.CurrentItem;

            // Confirmed or closed documents cannot be deleted here; only a document with both
            // flags false goes on to the second prompt.
            if (documentsModel != null && (documentsModel.Confirmed || documentsModel.Closed))
            {
                new PopUp(TypePopUp.OK, Labels.ImpossibleDeleteDocumentConfirmedOrClosed, this, TextBlockDictionary.Default, LabelDictionary.Empty, WindowsDictionary.Default).ShowEx();
                return;
            }

            var confirmPopUp = new PopUp(TypePopUp.YesNo, Labels.ConfirmDeleteDoc, this, TextBlockDictionary.Default, LabelDictionary.Empty, WindowsDictionary.Default);
            confirmPopUp.ShowEx();
            // Only an explicit false cancels; a null DialogResult still proceeds to the delete.
            if (confirmPopUp.DialogResult == false) return;
            if (documentsModel != null)
            {
                // As with revert, the one ID is sent as a single-element array.
                var response = _service.DeleteDocuments(new long[] { documentsModel.ID });
                if (response.Result)
                {
                    Task.Run(delegate
                    {
                        Dispatcher.BeginInvoke(new Action(delegate { _virtualNavigator.Refresh(); }));
                    });
                }
                else new PopUp(TypePopUp.OK, Labels.DeleteError, this, TextBlockDictionary.Default, LabelDictionary.Empty, WindowsDictionary.Default).ShowEx();
            }
        }

        /// <summary>
        /// Builds the search filter from the filter controls. The work runs inside
        /// Dispatcher.Invoke, so the controls are read on the UI thread even when this is called
        /// from another thread.
        /// </summary>
        private GenericFilter GetFilterSellCashBarrier()
        {
            GenericFilter filter = null;

            this.Dispatcher.Invoke(delegate
            {
                {
                    // The navigator's previous filter is cast to Filters<DocumentsFilter>; if it
                    // is another type, or null, f is null.
                    var oldFilter = _virtualNavigator.GetFilter();
                    Filters<DocumentsFilter> f = oldFilter as Filters<DocumentsFilter>;
                    // A null f makes the comparison false, so the else branch runs. Both branches
                    // build the same filter from the controls.
                    if (f?.filterData.Count > 0)
                    {
                        // Each control value is paired with the DocumentsFilter property path it
                        // maps to. A null control passes null for its value.
                        filter = new GenericFilter(_txtDocumentCode?.Text, Binding.Path.GetPath<DocumentsFilter>(d => d.DocumentCode), _cmbWarehouse?.SelectedItem, Binding.Path.GetPath<DocumentsFilter>(d => d.Warehouse), _cmbNumeration?.SelectedItem, Binding.Path.GetPath<DocumentsFilter>(d => d.Numeration), _dtpDateFrom?.SelectedDate, Binding.Path.GetPath<DocumentsFilter>(d => d.DateFrom), _dtpDateTo?.SelectedDate, Binding.Path.GetPath<DocumentsFilter>(d => d.DateTo), _chkConfirmed?.IsChecked, Binding.Path.GetPath<DocumentsFilter>(d => d.Confirmed), _chkReverted?.IsChecked, Binding.Path.GetPath<DocumentsFilter>(d => d.Reverted), _chkClose?.IsChecked, Binding.Path.GetPath<DocumentsFilter>(d => d.Close));
                        // The document type is always fixed to the short name for SELLCASHBARRIER,
                        // and IncludeSummary is always false.
                        filter.filterData.Add(Binding.Path.GetPath<DocumentsFilter>(d => d.DocumentType), GeneralParameters.Instance.DocumentTypeShortNames[Common.Enum.DocumentType.SELLCASHBARRIER]);
                        filter.filterData.Add(Binding.Path.GetPath<DocumentsFilter>(d => d.IncludeSummary), false);
                    }
                    else
                    {
                        filter = new GenericFilter(_txtDocumentCode?.Text, Binding.Path.GetPath<DocumentsFilter>(d => d.DocumentCode), _cmbWarehouse?.SelectedItem, Binding.Path.GetPath<DocumentsFilter>(d => d.Warehouse), _cmbNumeration?.SelectedItem, Binding.Path.GetPath<DocumentsFilter>(d => d.Numeration), _dtpDateFrom?.SelectedDate, Binding.Path.GetPath<DocumentsFilter>(d => d.DateFrom), _dtpDateTo?.SelectedDate, Binding.Path.GetPath<DocumentsFilter>(d => d.DateTo), _chkConfirmed?.IsChecked, Binding.Path.GetPath<DocumentsFilter>(d => d.Confirmed), _chkReverted?.IsChecked, Binding.Path.GetPath<DocumentsFilter>(d => d.Reverted), _chkClose?.IsChecked, Binding.Path.GetPath<DocumentsFilter>(d => d.Close));
                        filter.filterData.Add(Binding.Path.GetPath<DocumentsFilter>(d => d.DocumentType), GeneralParameters.Instance.DocumentTypeShortNames[Common.Enum.DocumentType.SELLCASHBARRIER]);
                        filter.filterData.Add(Binding.Path.GetPath<DocumentsFilter>(d => d.IncludeSummary), false);
                    }
                }
            });
            // Invoke is synchronous, so filter has been assigned by the time it is returned.
            return filter;
        }
        //Delete TopClick
        private void btnDeleteTopClickSellCashBarrier()
        {
            // The selected rows are cast to DocumentsModel and copied to a list, so the count and
            // the IDs stay fixed for the rest of the method.
            var documentsModel = _virtualNavigator.GetSelectedRow(false).Cast<DocumentsModel>().ToList();

            // The prompt shows the selected count. With nothing selected the prompt still appears,
            // but the Count check below then skips all work.
            if (!PopUp.ShowConfirmDelete(documentsModel.Count)) return;

            if (documentsModel.Count > 0)
            {
                // Each document is reloaded from the service and checked with CanDeleteDocument
                // before anything is deleted. The first refusal shows its message and aborts the
                // whole batch, so no documents are deleted.
                foreach (var d in documentsModel)
                {
                    // If GetDocument returns no DocumentModel, that document skips the check and
                    // is still included in the delete call.
                    var doc = _service.GetDocument(d.ID, true).DocumentModel;
                    if (doc != null)
                    {
                        var canDelete = _service.CanDeleteDocument(doc.ID);
                        if (canDelete.Result == false)
                        {
                            // The message text is looked up by the name of the MessageCode value
                            // in the "MessageCode" dictionary.
                            string mes = Common.MessageDictionary.MessageDictonaryManager.Instance().GetNameFromEnumValue("MessageCode", canDelete.MessageCode.ToString(), null);
                            var p = new PopUp(TypePopUp.OK, mes, this, TextBlockDictionary.Default, LabelDictionary.Empty, WindowsDictionary.Default);
                            p.ShowEx();
                            return;
                        }
                    }
                }
                // All selected IDs are deleted in one service call, only after every document has
                // passed the check.
                var response = _service.DeleteDocuments(documentsModel.Select(s => s.ID).ToArray());
                if (response.Result)
                {
                    // On success the grid is reloaded through Search instead of
                    // _virtualNavigator.Refresh.
                    Search();
                }
                else
                {
                    var p = new PopUp(TypePopUp.OK, Labels.DeleteError, this, TextBlockDictionary.Default, LabelDictionary.Empty, WindowsDictionary.Default);
                    p.ShowEx();
                }
            }
        }

        //add_SellCashBarrier
        private void btnAddClickSellCashBarrier()
        {
            // A new model typed SELLCASHBARRIER is opened in the wizard with window key
            // "Wizard_SellCashBarrier0"; the 0 takes the place of an ID.
            var documentsModel = new DocumentsModel(Common.Enum.DocumentType.SELLCASHBARRIER);
            ShowWindows(typeof(Wizard.Wizard_SellCashBarrier), $"{nameof(Wizard.Wizard_SellCashBarrier)}{0}", new object[] { documentsModel, Labels.EditSellCashBarrier, Labels.SellCashBarrier_Img.ToBitmap(), _client, _service });
        }
        //Edit_SellCashBarrier
        private void btnEditClickSellCashBarrier(DocumentsModel documentsModel)
        {
            if (documentsModel != null)
            {
                // The window key ends with the document ID, so each existing document gets its own
                // key, such as "Wizard_SellCashBarrier42" for ID 42.
                ShowWindows(typeof(Wizard.Wizard_SellCashBarrier), $"{nameof(Wizard.Wizard_SellCashBarrier)}{(documentsModel.ID)}", new object[] { documentsModel, Labels.EditSellCashBarrier, Labels.SellCashBarrier_Img.ToBitmap(), _client, _service });
            }
        }
        /// <summary>
        /// Resets the filter controls. Text and selections are cleared, DateFrom is set to the
        /// value of DateTimeHelper.GetFirstOfTheYears rather than null, and the checkboxes go to
        /// null, their indeterminate state.
        /// </summary>
        private void clearFieldFilterSellCashBarrier()
        {
            if (_txtDocumentCode != null) _txtDocumentCode.Text = null;
            if (_cmbWarehouse != null)
            {
                _cmbWarehouse.SelectedItem = null;
                // Both SelectedItem and Text are cleared, so any typed text that matches no item
                // is removed as well.
                _cmbWarehouse.Text = null;
            }
            if (_cmbNumeration != null)
            {
                _cmbNumeration.SelectedItem = null;
                _cmbNumeration.Text = null;
            }
            if (_dtpDateFrom != null)
                _dtpDateFrom.SelectedDate = DateTimeHelper.GetFirstOfTheYears();

            if (_dtpDateTo != null)
                _dtpDateTo.SelectedDate = null;

            if (_chkConfirmed != null)
                _chkConfirmed.IsChecked = null;
            if (_chkClose != null)
                _chkClose.IsChecked = null;
            if (_chkReverted != null)
                _chkReverted.IsChecked = null;

            // The navigator is cleared as well, so results from the earlier search do not stay on
            // screen under the reset filter.
            _virtualNavigator?.Clear();

        }

        #endregion
    }
}
