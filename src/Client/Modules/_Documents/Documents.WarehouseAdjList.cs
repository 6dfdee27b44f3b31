/*
 * Manages the warehouse-adjustment list on the Documents page. It builds the grid columns and
 * colours each row by document state, and it turns the filter controls into a DocumentsFilter. It
 * opens the Wizard_WarehouseAdj window for new or existing documents, resets the filters, and
 * deletes documents through _service. Single-row deletion uses _virtualNavigator.CurrentItem and
 * refreshes the navigator afterwards. Top-bar deletion uses the selected rows and reruns Search.
 * The filter is read on the dispatcher thread because it touches WPF controls.
 */
using CR_ClientManagerService;
using NerpLabels._Labels;
using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Client.Services;
using Common.Model.Filter;
using Common.Enum;
using GlobalProperty = Common.GlobalProperties.GlobalProperty;
using Common.MessageDictionary;
using StringFormat = Common.StringFormat.LR_StringFormat;
using System.Linq;
using Models = Common.Model.Models;
using DocumentsModel = Common.Model.DocumentsModel;
using SupplierModel = Common.Model.SupplierModel;
using BindConvBoolToVisibility = Common.BindingConverter.BindConvBoolToVisibility;
using ByteArrayExtender = Common.Helper.Extention.ByteArrayExtender;
using DocumentType = Common.Enum.DocumentType;
using EnumsExtend = Common.Helper.Extention.EnumsExtend;
using System.Windows.Controls.Primitives;

namespace Client.Modules._Documents
{
    /// <summary>
    /// Logica di interazione per Documents.xaml
    /// </summary>
    public partial class Documents : PageAncestralNavigator
    {
        #region WarehouseAdj
        /// <summary>
        /// Adds the columns in display order and binds each one to a DocumentsModel property by
        /// name: a 30-pixel selection checkbox, five star-sized text columns, the Confirmed and
        /// Closed checkboxes, then the 50-pixel edit and delete buttons. It also attaches the
        /// row-colouring handler.
        /// </summary>
        private void InitColumnsBindingWarehouseAdj(DataGrid gridView)
        {
            var messageManager = MessageDictonaryManager.Instance();
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new
            DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));
            gridView.Columns.Add(new DataGridColumnTxt("DocumentCode", Labels.DocumentCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("Date", Labels.Date, new DataGridLength(1, DataGridLengthUnitType.Star), true, StringFormat.YearMonthDay));
            gridView.Columns.Add(new DataGridColumnTxt("_WarehouseLocal", Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("TotalRow", Labels.TotalRow, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("Total", Labels.Total, new DataGridLength(1, DataGridLengthUnitType.Star), true,StringFormat.CurrencyDateGridColumn));
            
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", Labels.Confirmed, new DataGridLength(1, DataGridLengthUnitType.Star), true,false));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Closed", Labels.Closed, new DataGridLength(1, DataGridLengthUnitType.Star), true,false));
           
            _btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Edit, false);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;
            // The delete button's Visibility is bound to the row's Confirmed value through
            // BindConvBoolToVisibility(true), so its visibility follows confirmation state. The
            // same edit dictionary entry as the edit button is passed.
            _btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Edit, false, "Confirmed", UIElement.VisibilityProperty, converter: new BindConvBoolToVisibility(true));
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;

            var gl = GlobalProperty.Instance();
            // LoadingRow fires each time the grid prepares a row for display. Items that are not
            // DocumentsModel keep their current background. The first unmet state wins. For
            // example, Confirmed=true and Closed=false gives LineConfirmNotClose whatever Paid is.
            // Only a confirmed, closed and paid document gets LineConfirmedAndClose.
            gridView.LoadingRow += (sender, e) =>
            {
                var row = e.Row.Item as DocumentsModel;
                if (row != null)
                {
                    if (!row.Confirmed)
                        e.Row.Background = gl.LineNotConfirm;
                    else if (!row.Closed)
                        e.Row.Background = gl.LineConfirmNotClose;
                    else if (!row.Paid)
                        e.Row.Background = gl.LineNotPaid;
                    else if (row.Paid && row.Closed && row.Confirmed)
                        e.Row.Background = gl.LineConfirmedAndClose;
                    else
                        return;
                }
            };
        }


        #region Detail



        #endregion

        #endregion Clients

        #region Common


        /// <summary>
        /// The single-row delete runs in four steps: the generic delete confirmation for one item,
        /// a refusal with an error if the current document is confirmed or closed, a second yes/no
        /// question, and then DeleteDocuments with that one ID. If CurrentItem is not a
        /// DocumentsModel, the prompts still show but nothing is deleted.
        /// </summary>
        private void btnDeleteWarehouseAdj()
        {
            if (!PopUp.ShowConfirmDelete(1))
                return;
            var childView = this._virtualNavigator.CurrentItem as DocumentsModel;

            if (childView != null && (childView.Confirmed || childView.Closed))
            {
                new PopUp(TypePopUp.ERROR,
                                            Labels.ImpossibleDeleteDocumentConfirmedOrClosed, this,
                                            owner: WindowsDictionary.Documents).ShowEx();
                return;
            }
            var questionPopUp = new PopUp(TypePopUp.QUESTION,
               Labels.ConfirmDeleteDoc, this,
               owner: WindowsDictionary.Documents);
            questionPopUp.ShowEx();
            // Only an explicit false stops the delete. A null DialogResult, as from closing the
            // window, lets it continue.
            if (questionPopUp.DialogResult == false)
                return;

            if (childView != null)
            {
                // Reading .Result blocks the calling thread until the service returns true or
                // false.
                if (_service.DeleteDocuments(new[] { childView.ID }).Result)
                {
                    // The refresh is queued on the dispatcher, so it runs after this handler has
                    // finished rather than inside it.
                    Task.Run(() => Dispatcher.BeginInvoke(new Action(() => this._virtualNavigator.Refresh())));
                }
                else
                {
                    new PopUp(TypePopUp.ERROR,
                                           Labels.DeleteError, this,
                                           owner: WindowsDictionary.Documents).ShowEx();
                }
            }
        }

        #endregion

        #region  WAREHOUSEADJ


        /// <summary>
        /// Builds the search criteria inside Dispatcher.Invoke, because WPF controls may only be
        /// read on their owning thread; this lets callers on other threads use it. Each control is
        /// accessed with ?., so a missing control leaves its criterion null. Selected values go
        /// through ToIntOrNull, and an indeterminate checkbox passes null.
        /// </summary>
        private GenericFilter GetFilterWarehouseAdj()
        {
            GenericFilter filter = null;
            Dispatcher.Invoke(() =>
            {
                filter = new DocumentsFilter(activeUser: false, _documentType)
                {
                    DocumentCode = this._txtDocumentCode?.Text,
                    WarehouseId = EnumsExtend.ToIntOrNull(_cmbWarehouse?.SelectedValue),
                    SupplierId = EnumsExtend.ToIntOrNull(_cmbSupplier?.SelectedValue),
                    FromDate = _dtpDateFrom?.SelectedDate,
                    ToDate = _dtpDateTo?.SelectedDate,
                    Confirmed = _chkConfirmed?.IsChecked,
                    Closed = _chkClose?.IsChecked,
                    Associated = _chkAssociated?.IsChecked,
                    NumerationID = EnumsExtend.ToIntOrNull(_cmbNumeration?.SelectedValue)

                };
            });
            return filter;
        }



        private void btnDeleteTopClickWarehouseAdj()
        {
            // Every selected row is cast to DocumentsModel, and all of them are deleted in one
            // service call.
            var docs = _virtualNavigator.GetSelectedRow().Cast<DocumentsModel>().ToList();
            // The confirmation is shown with the count even when it is zero. Unlike the single-row
            // delete, no Confirmed or Closed check is made here.
            if (!PopUp.ShowConfirmDelete(docs.Count)) return;
            if (docs.Count > 0)
                if (_service.DeleteDocuments(docs.Select(s => s.ID).ToArray()).Result)
                {
                    // Rerunning Search reloads the grid with the current filters after a
                    // successful delete.
                    this.Search();
                }
                else
                {
                    new PopUp(TypePopUp.ERROR,
                                         Labels.DeleteError, this,
                                         owner: WindowsDictionary.Documents).ShowEx();
                }
        }



        /// <summary>
        /// Opens the wizard on a fresh DocumentsModel of type WarehouseAdj. The window key is the
        /// wizard name followed by 0, giving "Wizard_WarehouseAdj0". Existing documents get their
        /// ID appended instead.
        /// </summary>
        private void btnAddClickWarehouseAdj()
        {
            var documentsModel = new DocumentsModel(DocumentType.WarehouseAdj);
            this.ShowWindows(typeof(Modules._Documents.Wizard.Wizard_WarehouseAdj),
                $"{nameof(Modules._Documents.Wizard.Wizard_WarehouseAdj)}{0}",
                new object[] { documentsModel, Labels.EditWarehouseAdj, ByteArrayExtender.ToBitmap(Labels.WarehouseAdj_Img), _client, this._service });
        }


        /// <summary>
        /// A null model is ignored. For document ID 42 the window key is "Wizard_WarehouseAdj42",
        /// so each document has its own key. The same argument list as a new document is passed.
        /// </summary>
        private void btnEditClickWarehouseAdj(DocumentsModel documentsModel)
        {
            if (documentsModel != null)
                this.ShowWindows(typeof(Modules._Documents.Wizard.Wizard_WarehouseAdj),
                $"{nameof(Modules._Documents.Wizard.Wizard_WarehouseAdj)}{documentsModel.ID}",
                new object[] { documentsModel, Labels.EditWarehouseAdj, ByteArrayExtender.ToBitmap(Labels.WarehouseAdj_Img), _client, this._service });
        }





        /// <summary>
        /// Sets each filter control that exists back to null, so GetFilterWarehouseAdj then yields
        /// null for those criteria. Cleared checkboxes become indeterminate rather than unchecked.
        /// </summary>
        private void clearFieldFilterWarehouseAdj()
        {
            if (_txtDocumentCode != null)
                this._txtDocumentCode.Text = null;
            if (_cmbWarehouse != null)
            {
                // Both the selection and the displayed text are cleared, so no leftover text
                // remains in the combo box.
                this._cmbWarehouse.SelectedItem=null; 
                this._cmbWarehouse.Text=null;
            }
            if (_cmbNumeration != null)
            {
                this._cmbNumeration.SelectedItem=null; 
                this._cmbNumeration.Text=null;
            }
            if (_dtpDateFrom != null)
                this._dtpDateFrom.SelectedDate = null;
            if (_dtpDateTo != null)
                this._dtpDateTo.SelectedDate = null;


            if (this._chkConfirmed != null)
                this._chkConfirmed.IsChecked = null;
            if (this._chkClose != null)
                this._chkClose.IsChecked = null;
          
            // Empties the navigator's rows, so the grid stays blank until the next search.
            this._virtualNavigator?.Clear();

        }









        #endregion
    }



}
