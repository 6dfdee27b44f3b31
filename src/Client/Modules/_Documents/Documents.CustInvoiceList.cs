/*
 * Shows customer invoices in a grid, filters them, deletes them and opens them for editing, as one
 * part of the Documents class. InitColumnsBindingCustInvoice builds the grid columns and colours
 * each row by its Confirmed, Closed and Paid state. GetFilterCustInvoice reads the filter controls
 * made by createFastTabFilterCustInvoice, and clearFieldFilterCustInvoice sets them back to the
 * same defaults. Both null-check every control, so they also work before the filter tab exists.
 * Deletes go through _service.DeleteDocuments and are refused for confirmed or closed documents.
 * The summary totals load on a background task and are written back on the UI thread.
 */
using Common.Model;
using Common.Model.Filter;
using System.Collections.Generic;
using System.Linq;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Common.BindingConverter;
using System.Windows;
using Common.Enum;
using System;
using StandardHelper;
using StandardHelper.Helper;
using Client.ObjectProviders;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using NerpLabels._Labels;
using _Labels = NerpLabels._Labels.Labels;
using Common.MessageDictionary;
using Common.Service.ServiceHelper;
using System.Threading.Tasks;
using System.Windows.Controls;
using CR_ClientManagerService;
using Client.Services;
using Common;
using Common.StringFormat;
using Common.Helper.Extention;
using Common.GlobalProperties;

namespace Client.Modules._Documents
{
    public partial class Documents
    {
        /// <summary>
        /// Adds the columns in display order, binding each one to a property of the row model. Only
        /// the leading Selected checkbox column gets the selectorHandler, and it passes a different
        /// pair of flags from the three status checkbox columns.
        /// </summary>
        void InitColumnsBindingCustInvoice(DataGrid gridView)
        {
            MessageDictonaryManager dico = MessageDictonaryManager.Instance();

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom(
                    "Selected"
                    , ""
                    , new DataGridLength(30, DataGridLengthUnitType.Pixel)
                    , false
                    , true
                    , gridView, selectorHandler: SelectorHandler)
                );

            gridView.Columns.Add(new DataGridColumnTxt(
                    "DocumentCode"
                    , _Labels.DocumentCode
                    , new DataGridLength(1, DataGridLengthUnitType.Star)
                    , true
                    , ""
                    )
            );

            gridView.Columns.Add(new DataGridColumnTxt(
                    "Date"
                    , _Labels.Date
                    , new DataGridLength(1, DataGridLengthUnitType.Star)
                    , true
                    , LR_StringFormat.YearMonthDay
                    )
            );

            gridView.Columns.Add(new DataGridColumnTxt(
                    "_customerLocal"
                    , _Labels.Customer
                    , new DataGridLength(3, DataGridLengthUnitType.Star)
                    , true
                    , ""
                    )
            );
            
            gridView.Columns.Add(new DataGridColumnTxt(
                    "_WarehouseLocal"
                    , _Labels.Warehouse
                    , new DataGridLength(1, DataGridLengthUnitType.Star)
                    , true
                    , ""
                    )
            );

            gridView.Columns.Add(new DataGridColumnTxt(
                    "TotalItems"
                    , _Labels.TotalItem
                    , new DataGridLength(1, DataGridLengthUnitType.Star)
                    , true
                    , ""
                    )
            );

            gridView.Columns.Add(new DataGridColumnTxt(
                    "TotalRow"
                    , _Labels.TotalRow
                    , new DataGridLength(1, DataGridLengthUnitType.Star)
                    , true
                    , ""
                    )
            );

            // The format string is the configured currency symbol, a space, then the shared double
            // format. It is built once, when the column is created, and the next three money
            // columns build it the same way.
            gridView.Columns.Add(new DataGridColumnTxt(
                    "TotalNoVat"
                    , _Labels.TotalNoVat
                    , new DataGridLength(1, DataGridLengthUnitType.Star)
                    , true
                    , Common.LocalResources._LocalResourcesProperties.LocalResourcesProperty.Instance().Currency.CurrencySymbol + " " + LR_StringFormat.DoubleFormat
                    , bindingMode: System.Windows.Data.BindingMode.TwoWay
                    , updateSourceTrigger: System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                    )
            );

            gridView.Columns.Add(new DataGridColumnTxt(
                    "_totalTax"
                    , _Labels.TotalTax
                    , new DataGridLength(1, DataGridLengthUnitType.Star)
                    , true
                    , Common.LocalResources._LocalResourcesProperties.LocalResourcesProperty.Instance().Currency.CurrencySymbol + " " + LR_StringFormat.DoubleFormat
                    , bindingMode: System.Windows.Data.BindingMode.TwoWay
                    , updateSourceTrigger: System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                    )
            );

            gridView.Columns.Add(new DataGridColumnTxt(
                    "Total"
                    , _Labels.Total
                    , new DataGridLength(1, DataGridLengthUnitType.Star)
                    , true
                    , Common.LocalResources._LocalResourcesProperties.LocalResourcesProperty.Instance().Currency.CurrencySymbol + " " + LR_StringFormat.DoubleFormat
                    , bindingMode: System.Windows.Data.BindingMode.TwoWay
                    , updateSourceTrigger: System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                    )
            );

            gridView.Columns.Add(new DataGridColumnTxt(
                    "TotalToPaid"
                    , _Labels.TotalDocToPaid
                    , new DataGridLength(1, DataGridLengthUnitType.Star)
                    , true
                    , Common.LocalResources._LocalResourcesProperties.LocalResourcesProperty.Instance().Currency.CurrencySymbol + " " + LR_StringFormat.DoubleFormat
                    , bindingMode: System.Windows.Data.BindingMode.TwoWay
                    , updateSourceTrigger: System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                    )
            );

            

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom(
                   "Paid"
                   , _Labels.Paid
                   , new DataGridLength(0.8, DataGridLengthUnitType.Star)
                   , true
                   , false
                   , gridView));

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom(
                    "Confirmed"
                    , _Labels.Confirmed
                    , new DataGridLength(0.8, DataGridLengthUnitType.Star)
                    , true
                    , false
                    , gridView));

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom(
                    "Closed"
                    , _Labels.Closed
                    , new DataGridLength(0.8, DataGridLengthUnitType.Star)
                    , true
                    , false
                    , gridView));

            _btnEditRow = new DataGridColumnButtonCustom(_Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Image_button1);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            // The delete button's Visibility is bound to the row's Confirmed value through
            // BindConvBoolToVisibility(true), so whether it shows follows the row's confirmation
            // state.
            _btnDeleteRow = new DataGridColumnButtonCustom(_Labels.Delete_Img
                , new DataGridLength(50, DataGridLengthUnitType.Pixel),
                ButtonDictionary.Image_button1,
                false,
                "Confirmed", UIElement.VisibilityProperty, new BindConvBoolToVisibility(true));
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;

            var gl = Common.GlobalProperties.GlobalProperty.Instance();
            // Each row's colour comes from the first status check it fails, in the order
            // Confirmed, Closed, Paid. For example, a row that is confirmed and closed but unpaid
            // gets LineNotPaid. A row that passes all three checks gets LineConfirmedAndClose.
            // Items that are not DocumentsModel keep their background.
            gridView.LoadingRow += (sender, e) =>
            {
                if (e.Row.Item is DocumentsModel documentsModel)
                {
                    if (!documentsModel.Confirmed)
                    {
                        e.Row.Background = gl.LineNotConfirm;
                    }
                    else if (!documentsModel.Closed)
                    {
                        e.Row.Background = gl.LineConfirmNotClose;
                    }
                    else if (!documentsModel.Paid)
                    {
                        e.Row.Background = gl.LineNotPaid;
                    }
                    else if (documentsModel.Paid && documentsModel.Closed && documentsModel.Confirmed)
                    {
                        e.Row.Background = gl.LineConfirmedAndClose;
                    }

                }
            };
        }

        /// <summary>
        /// Deletes only the navigator's current item. The generic delete prompt comes first, then
        /// the status check, then a second yes/no question, and only after all of these is the
        /// service called.
        /// </summary>
        void btnDeleteCustInvoice()
        {
            if (!PopUp.ShowConfirmDelete(1))
            {
                return;
            }
            var selected = _virtualNavigator.CurrentItem;
            // With no current row there is nothing to delete.
            if (selected == null)
            {
                return;
            }
            // Confirmed or closed documents are refused with an information popup, and the service
            // is never called for them.
            if (selected.Confirmed == true || selected.Closed == true)
            {
                new PopUp(TypePopUp.INFORMATION, _Labels.ImpossibleDeleteDocumentConfirmedOrClosed, this).ShowEx();
                return;
            }
            PopUp popUp = new PopUp(TypePopUp.QUESTION, _Labels.ConfirmDeleteDoc, this);
            popUp.ShowEx();
            // A null DialogResult, as when the popup is closed without an answer, counts as a
            // refusal.
            if (!(popUp.DialogResult ?? false))
            {
                return;
            }
            if (selected != null)
            {
                if (_service.DeleteDocuments(new[] { selected.ID }).Result)
                {
                    // The refresh is queued to the dispatcher from a background task, so it runs
                    // after this handler has returned.
                    Task.Run(() =>
                    {
                        Dispatcher.BeginInvoke(new Action(() => { _virtualNavigator.Refresh(); }));
                    });
                }
                else
                {
                    new PopUp(TypePopUp.INFORMATION, _Labels.DeleteError, this).ShowEx();
                }
            }
        }

        /// <summary>
        /// Builds the filter inside Dispatcher.Invoke because it reads WPF controls, which may only
        /// be touched on the UI thread. Any control not yet created leaves its field null, except
        /// DocumentCode, which falls back to "". A three-state checkbox left undetermined passes
        /// null.
        /// </summary>
        GenericFilter GetFilterCustInvoice()
        {
            GenericFilter filter = null;
            Dispatcher.Invoke(() =>
            {
                filter = new Common.Model.Filter.Documents_CustInvoiceFilter()
                {
                    DocumentCode = _txtDocumentCode?.Text ?? "",
                    DateFrom = _dtpDateFrom?.SelectedDate,
                    DateTo = _dtpDateTo?.SelectedDate,
                    WarehouseLocal = _cmbWarehouse?.SelectedItem as WarehouseModel,
                    CustomerLocal = _cmbCustomer?.SelectedItem as CustomerModel,
                    NumerationsModel = _cmbNumeration?.SelectedItem as NumerationsModel,
                    Paid = _chkPaid?.IsChecked,
                    Confirmed = _chkConfirmed?.IsChecked,
                    Closed = _chkClose?.IsChecked
                };
            });

            return filter;
        }

        /// <summary>
        /// Deletes every row the navigator reports as selected. With none selected, the prompt is
        /// still shown with a count of 0, but nothing is sent. If any selected row is confirmed or
        /// closed, the whole batch is refused. After a successful delete, Search reloads the list.
        /// </summary>
        void btnDeleteTopClickCustInvoice()
        {
            List<DocumentsModel> liste = _virtualNavigator.GetSelectedRow().Cast<DocumentsModel>().ToList();
            if (!PopUp.ShowConfirmDelete(liste.Count))
            {
                return;
            }
            if (liste.Count > 0)
            {
                // Confirmed or closed rows block the whole delete before any ID is sent.
                if (liste.Any(s => s.Confirmed || s.Closed))
                {
                    new PopUp(TypePopUp.INFORMATION, _Labels.ImpossibleDeleteDocumentConfirmedOrClosed, this).ShowEx();
                    return;
                }
                if (_service.DeleteDocuments(liste.Select(s => s.ID).ToArray()).Result)
                {
                    Search();
                }
                else
                {
                    new PopUp(TypePopUp.INFORMATION, _Labels.DeleteError, this).ShowEx();
                }
            }
        }

        void btnAddClickCustInvoice()
        {
            // The new model takes the module's current _documentType. The window key interpolates
            // a literal 0, so it is always "Wizard_CustInvoice0".
            var documentsModel = new DocumentsModel(_documentType);
            ShowWindows(typeof(Wizard.Wizard_CustInvoice), $"Wizard_CustInvoice{0}", documentsModel, _Labels.EditCustInvoice, _Labels.CustInvoice_Img.ToBitmap(), _client, _service);
        }

        void btnEditClickCustInvoice(DocumentsModel? documentsModel)
        {
            if (documentsModel != null)
            {
                // The window key is "Wizard_SuppInvoice" followed by the document ID, so ID 42
                // gives "Wizard_SuppInvoice42".
                ShowWindows(typeof(Wizard.Wizard_CustInvoice), $"Wizard_SuppInvoice{documentsModel.ID}", documentsModel, _Labels.EditCustInvoice, _Labels.CustInvoice_Img.ToBitmap(), _client, _service);
            }
        }

        /// <summary>
        /// Restores the defaults that createFastTabFilterCustInvoice sets. DateFrom goes back to
        /// the first of the year, numeration back to _numerationID, and the three checkboxes to the
        /// undetermined null state. The navigator's rows are then cleared.
        /// </summary>
        void clearFieldFilterCustInvoice()
        {
            if (_txtDocumentCode != null)
            {
                _txtDocumentCode.Text = null;
            }
            if (_cmbWarehouse != null)
            {
                _cmbWarehouse.SelectedItem = null;
                _cmbWarehouse.Text = null;
            }
            if (_cmbCustomer != null)
            {
                _cmbCustomer.SelectedItem = null;
                _cmbCustomer.Text = null;
            }
            if (_cmbNumeration != null)
            {
                _cmbNumeration.Text = null;
                _cmbNumeration.SelectedValue = _numerationID;
            }
            if (_dtpDateFrom != null)
            {
                _dtpDateFrom.SelectedDate = DateTimeHelper.GetFirstOfTheYears();
            }
            if (_dtpDateTo != null)
                _dtpDateTo.SelectedDate = null;
            if (_chkPaid != null)
                _chkPaid.IsChecked = null;
            if (_chkConfirmed != null)
                _chkConfirmed.IsChecked = null;
            if (_chkClose != null)
                _chkClose.IsChecked = null;


            _virtualNavigator?.Clear();
        }

        /// <summary>
        /// The summary panel is emptied synchronously before the background fetch starts. The task
        /// is not awaited, and the labels are added back only when the response's Result is true.
        /// </summary>
        void loadSummaryCustInvoice()
        {
            Dispatcher?.Invoke(() =>
            {
                _wrapSummary.Children.Clear();
            });

           var task =  Task.Run(() =>
            {
                // If GetFilter's result is not a DocumentsFilter, the "as" cast passes null to the
                // service.
                var res = _service.GetSummaryCustInvoice(GetFilter() as Common.Model.Filter.DocumentsFilter);
                if (res.Result)
                {
                    Dispatcher?.Invoke(() =>
                    {
                        // With "# ### ##0", the spaces are literal group separators, so 1234567
                        // shows as "1 234 567".
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels.TotalRow, res.TotalRow.ToString("# ### ##0"));
                        // The money totals use a literal euro sign here, while the grid columns
                        // use the configured currency symbol.
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels.TotalNoVat, res.TotalNoVat.ToString("# ### ##0.00 €"));
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels.Total, res.Total.ToString("# ### ##0.00 €"));
                    });
                }
            });
        }
    }

}
