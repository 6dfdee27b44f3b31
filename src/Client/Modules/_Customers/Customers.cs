/*
 * Runs the customer list page: filter boxes and a juridical-entity combo, a toolbar, and a
 * virtualized grid whose CustomersProvider pulls the current criteria through the GetFilter
 * callback each time it loads. Adding and editing open a wizard dialog and save through
 * Service.AddOrUpdateCustomer, and deleting goes through Service.DeleteCustomers. Import either
 * writes a semicolon-separated template header, or reads the chosen CSV files in a background
 * progress-bar worker that saves one customer per row. The click handler, the worker and the
 * completion handler share _importFilePath, _errorLine, _errorCount and _lineImported, so they
 * depend on running in that order.
 */
using Common.BindingConverter;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.StringFormat;
using CR_ClientManagerService;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Client.Modules._Customers.Wizard;
using Client.ObjectProviders;
using Client.Services;
using Common.Enum;
using SolteRel.Utility;
using NerpLabels;
using NerpLabels._Labels;
using _Labels = NerpLabels._Labels;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VirtualColums = VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using VisualApplicationFramework.Progress_Bar;
using Binding = System.Windows.Data.Binding;
using BindingMode = System.Windows.Data.BindingMode;
using Label = System.Windows.Controls.Label;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger;

namespace Client.Modules._Customers
{
    public partial class Customers : PageAncestralNavigator
    {
        private TextBox _txtCustomer;
        private TextBox _txtCountry;
        private TextBox _txtProvince;
        private TextBox _txtCity;
        private TextBox _txtPostalCode;
        private ComboBox _cmbJuridicalEntity;
        private Service _service;
        private Button _btnImport;
        private VirtualRepeater<CustomerModel> _virtualNavigator;
        private CustomersProvider _provider;
        private ClientManagerService _client;
        private PopUpProgressBar _progressBarRole;
        private string _importFilePath;
        private List<string> _errorLine;
        private int _errorCount;
        private int _lineImported;

        /// <summary>
        /// _service is built before _provider because the provider takes it. GetFilter is passed as
        /// a delegate, so the provider reads the filter controls at fetch time rather than at
        /// construction.
        /// </summary>
        public Customers(string namePage, ClientManagerService clientManager)
            : base(_Labels.Labels.Customer, _Labels.Labels.Customers_Img, namePage, new CanAdd(UtilityModules.CanAdd), new CanDelete(UtilityModules.CanDelete), false)
        {
            InitializeComponent();
            _client = clientManager;
            _service = new Service(_client);
            _provider = new CustomersProvider(_service, GetFilter);
        }

        /// <summary>
        /// The base runs first. The service methods and _virtualNavigator.GetSelectedIds are then
        /// handed over as delegates, so _virtualNavigator must already exist when this runs.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            DrawingBtnAssingServerSlave(Common.Enum.EntityType.CUSTOMERS, _service.GetServerSlaves,
                _service.AssignServerSlave, _virtualNavigator.GetSelectedIds);
        }

        /// <summary>
        /// Search is made the default button, so Enter in a filter box triggers it. Import is
        /// created here but is left out of ButtonEnable, so it stays clickable during a search.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = CiD.AddButton(wrapPanel,
                _Labels.Labels.Search, _Labels.Labels.Search_Img,
                ButtonDictionary._ButtonA, ImageDictionary._ImageA, LabelDictionary._LabelA);
            _btnSearch.Click += btnSearchClick;
            _btnSearch.IsDefault = true;


            _btnClear = CiD.AddButton(wrapPanel,
                _Labels.Labels.Clear, _Labels.Labels.Clear_Img,
                ButtonDictionary._ButtonA, ImageDictionary._ImageA, LabelDictionary._LabelA);
            _btnClear.Click += btnClearClick;

            _btnAdd = CiD.AddButton(wrapPanel,
                _Labels.Labels.Add, _Labels.Labels.Add_Img,
                ButtonDictionary._ButtonA, ImageDictionary._ImageA, LabelDictionary._LabelA);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = CiD.AddButton(wrapPanel,
                _Labels.Labels.Delete, _Labels.Labels.Delete_Img,
                ButtonDictionary._ButtonA, ImageDictionary._ImageA, LabelDictionary._LabelA);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = CiD.AddButton(wrapPanel,
                _Labels.Labels.Export, _Labels.Labels.Export_Img,
                ButtonDictionary._ButtonA, ImageDictionary._ImageA, LabelDictionary._LabelA);
            _btnExport.Click += btnExportClick;


            _btnImport = CiD.AddButton(wrapPanel,
                _Labels.Labels.Import, _Labels.Labels.Import_Img,
                ButtonDictionary._ButtonA, ImageDictionary._ImageA, LabelDictionary._LabelA);
            _btnImport.Click += onImport_Click;
        }

        /// <summary>
        /// The combo is filled from the JuridicalEntity enum values. GetFilter converts the
        /// selected value back to that enum.
        /// </summary>
        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtCustomer = CiD.AddTextBox(wrapPanel, _Labels.Labels.Customer, TextBoxDictionary._TextA,
                LabelDictionary._LabelA);
            _txtCountry = CiD.AddTextBox(wrapPanel, _Labels.Labels.Country, TextBoxDictionary._TextA,
                LabelDictionary._LabelA);
            _txtProvince = CiD.AddTextBox(wrapPanel, _Labels.Labels.Province, TextBoxDictionary._TextA,
                LabelDictionary._LabelA);
            _txtCity = CiD.AddTextBox(wrapPanel, _Labels.Labels.City, TextBoxDictionary._TextA,
                LabelDictionary._LabelA);
            _txtPostalCode = CiD.AddTextBox(wrapPanel, _Labels.Labels.PostalCode, TextBoxDictionary._TextA,
                LabelDictionary._LabelA);
            _cmbJuridicalEntity = CiD.AddComboBox(wrapPanel, Labels.JuridicalEntity,
                LabelDictionary._LabelA, ComboboxDictionary._ComboA);
            CiD.AddSourceEnum(_cmbJuridicalEntity, typeof(JuridicalEntity));
        }

        /// <summary>
        /// The repeater gets the provider for data, InitColumnsBinding to build its columns, and
        /// Search as a callback.
        /// </summary>
        protected override void CreateVirtualNavigator()
        {
            _virtualNavigator = new VirtualRepeater<CustomerModel>(_provider, InitColumnsBinding, 100, true, Search);
            DetailBlock.Children.Add(_virtualNavigator);
        }

        /// <summary>
        /// Each column binds to the CustomerModel property named by its first argument.
        /// JuridicalEntity goes through BindConvEnumToText so the enum shows as text, and
        /// ValueAccount uses the currency grid format.
        /// </summary>
        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            var _ = MessageDictonaryManager.Instance();

            // The narrow checkbox column binds to "Selected" and reports changes to
            // SelectorHandler. The top Delete button works on these checked rows, not on the
            // current row.
            gridView.Columns.Add(
                new DataGridCheckBoxColumnCustom("Selected", "",
                    new DataGridLength(30, DataGridLengthUnitType.Pixel),
                    false, true, gridView, SelectorHandler));
            gridView.Columns.Add(
                new VirtualColums("Customer", Labels.Customer, new DataGridLength(3, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(
                new VirtualColums("JuridicalEntity", NerpLabels._Labels.Labels.JuridicalEntity,
                    new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay,
                    UpdateSourceTrigger.PropertyChanged, 0,
                    new BindConvEnumToText(typeof(JuridicalEntity))));
            gridView.Columns.Add(
                new VirtualColums("_PriceGroupLocal", Labels.PriceGroup, new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(
                new VirtualColums("FiscalCode", Labels.FiscalCode, new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(
                new VirtualColums("VatNumber", Labels.VatNumber,
                    new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(
                new VirtualColums("City", Labels.City, new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(
                new VirtualColums("Address", Labels.Address, new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(
                new VirtualColums("PostalCode", Labels.PostalCode,
                    new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(
                new VirtualColums("ValueAccount", Labels.Value,
                    new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn,
                    BindingMode.TwoWay,
                    UpdateSourceTrigger.PropertyChanged));
            // The two per-row buttons act on _virtualNavigator.CurrentItem, the row the click
            // happened on, through btnEditRow and btnDeleteRow.
            _btnEditRow = new DataGridColumnButtonCustom
            (_Labels.Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary._ButtonD);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;
            _btnDeleteRow = new DataGridColumnButtonCustom
            (_Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary._ButtonD);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;
        }

        /// <summary>
        /// BeginInvoke queues the change on the UI thread without waiting, so this can be called
        /// from any thread. Queued calls run in order: in Search, false then true leaves the
        /// buttons enabled.
        /// </summary>
        protected override void ButtonEnable(bool enable)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnAdd.IsEnabled = enable;
                _btnDeleteTop.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }));
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so a provider calling from a background thread gets a
        /// fully built filter back. Null text boxes give null criteria, and the combo's value is
        /// turned into an int and then a JuridicalEntity, or null when nothing is selected.
        /// </summary>
        protected override GenericFilter GetFilter()
        {
            CustomersFilter filter = null;
            Dispatcher.Invoke(new Action(() =>
            {
                filter = new CustomersFilter
                {
                    Customer = _txtCustomer?.Text,
                    City = _txtCity?.Text,
                    Country = _txtCountry?.Text,
                    Province = _txtProvince?.Text,
                    PostalCode = _txtPostalCode?.Text,
                    JuridicalEntity = _cmbJuridicalEntity.SelectedValue?.ToIntOrNull().ToEnumOrNull<JuridicalEntity>()
                };
            }));
            return filter;
        }


        protected override void Search()
        {
            // Any failure from Refresh is logged, and the buttons are re-enabled in both paths so
            // the page is not left disabled.
            try
            {
                ButtonEnable(false);
                _virtualNavigator.Refresh();
                ButtonEnable(true);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                ButtonEnable(true);
            }
        }

        /// <summary>
        /// Only the customer text box is emptied here. Country, province, city, postal code and the
        /// combo keep their values, and the grid contents are cleared.
        /// </summary>
        protected override void ClearFieldFilter()
        {
            if (_txtCustomer != null)
                _txtCustomer.Text = null;
            _virtualNavigator?.Clear();
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }
        #region _btn

        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // Confirmation is asked for a single item before the current row is read. With no
            // current row, the answer has no effect.
            if (!PopUp.ShowConfirmDelete(1)) return;
            var item = _virtualNavigator.CurrentItem;
            if (item != null)
            {
                // After a successful delete, Refresh runs on a thread-pool task rather than
                // through Search, so the toolbar buttons are not toggled.
                if (_service.DeleteCustomers(new[] { item }))
                {
                    Task.Run(() =>
                    {
                        _virtualNavigator.Refresh();
                    });
                }
                else
                {
                    var p = new PopUp(TypePopUp.OK, Labels.DeleteError, this);
                    p.ShowEx();
                }
            }
        }

        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The customer is fetched again by the ID of the current row, so the wizard edits the
            // stored record rather than the grid's copy. If it no longer exists, FirstOrDefault
            // gives null and nothing opens.
            var item = _service.GetCustomers(new CustomersFilter
            {
                ID = _virtualNavigator.CurrentItem.ID,
            }).FirstOrDefault();
            if (item != null)
            {
                CustomerModel updateItem = addOrUpdate(new Wizard_Customer(item, Labels.WizardCustomer, _service, _client), Labels.Edit_Img.ToBitmap());
                // The grid is updated with the saved customer addOrUpdate returns; nothing changes
                // when the wizard was cancelled or the save failed.
                if (updateItem != null)
                    _virtualNavigator.UpdateGrid(updateItem);
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export<CustomerModel>(_virtualNavigator);
        }

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // The rows come from the checkbox column. The confirmation shows their count, and the
            // count check after it skips the service call when nothing is checked.
            var items = _virtualNavigator.GetSelectedRow(false).Cast<CustomerModel>().ToList();
            if (!PopUp.ShowConfirmDelete(items.Count))
                return;
            if (items.Count > 0)
            {
                if (_service.DeleteCustomers(items.ToArray()))
                {
                    // A successful bulk delete reloads through Search, which also disables and
                    // re-enables the toolbar.
                    Search();
                }
                else
                {
                    var p = new PopUp(TypePopUp.OK, Labels.DeleteError, this);
                    p.ShowEx();
                }
            }
        }

        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // The wizard starts from an empty CustomerModel. The saved result is ignored, and the
            // grid is reloaded by Search whether the dialog was saved or cancelled.
            addOrUpdate(
                new Wizard_Customer(new CustomerModel(), Labels.Customer, _service, _client),
                Labels.Edit_Img.ToBitmap());
            Search();
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the wizard as a modal dialog. It returns the saved customer only when the dialog
        /// returns true, the model can be read back, and the service returns a non-null item.
        /// </summary>
        private CustomerModel addOrUpdate(AncestralStepWizard ancestralStepWizard, Bitmap logo)
        {
            var p = new PageWizard(this, ancestralStepWizard, Labels.Customer, logo, UtilityModules.CanSave, false, WindowsDictionary._Windows9);
            if (p.ShowDialog().Value)
            {
                // A model that cannot be read back and a failed save both show the same
                // AddOrUpdateError popup. Callers tell success apart only by a non-null return.
                if (p.TryGetModel(out CustomerModel item))
                {
                    var newItem = _service.AddOrUpdateCustomer(item);
                    if (newItem == null)
                    {
                        var pop = new PopUp(TypePopUp.OK, Labels.AddOrUpdateError, this);
                        pop.ShowEx();
                    }
                    return newItem;
                }
                else
                {
                    var pop = new PopUp(TypePopUp.OK, Labels.AddOrUpdateError, this);
                    pop.ShowEx();
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// The navigator is disposed and both references are dropped. Any handler that touches
        /// _virtualNavigator after this will find it null.
        /// </summary>
        protected override void OnDispose()
        {
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {
        }


        private void onImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Answering yes only writes the template, holding the header row from getHeader,
                // and returns without importing. Answering no goes on to file selection.
                var p = new PopUp(TypePopUp.YESNO, Labels.CreateTemplate);
                p.ShowEx();
                if (p.DialogResult.GetValueOrDefault())
                {
                    using (var f = new System.Windows.Forms.SaveFileDialog())
                    {
                        f.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
                        f.RestoreDirectory = false;
                        f.FileName = "TemplateCustomers";
                        if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            var newHeader = getHeader();
                            File.WriteAllText(f.FileName, newHeader);
                        }
                    }
                    return;
                }

                using (var f = new System.Windows.Forms.OpenFileDialog())
                {
                    f.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
                    f.FilterIndex = 1;
                    f.RestoreDirectory = false;
                    f.Multiselect = true;
                    if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Several files can be picked. Their paths are joined with "|" into one
                        // string, which FileHelper.ReadImportFiles receives in DoWork.
                        _importFilePath = string.Join("|", f.FileNames);
                    }
                    else
                        return;
                }

                // A new progress popup is made for each import and wired to DoWork and
                // RunWorkerCompleted before StartWorker. DoWork reads _importFilePath, which is
                // set just above.
                _progressBarRole = new PopUpProgressBar(Labels.Import, Labels.Import_Img.ToBitmap(), true, true);
                _progressBarRole.DoWork += _progressBarRole_DoWork;
                _progressBarRole.RunWorkerCompleted += _progressBarRole_RunWorkerCompleted;
                _progressBarRole.StartWorker(null);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void _progressBarRole_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Popups and file dialogs must run on the UI thread, so the summary is marshalled
            // through Dispatcher.Invoke. Search runs afterwards, once the user has dealt with it.
            Dispatcher?.Invoke(new Action(() =>
            {
                // When any row failed, a summary popup gives the count, and the failed rows can be
                // saved to a file.
                if (_errorCount > 0)
                {
                    var err = new PopUp(TypePopUp.CLOSE, string.Format(Labels.ErrorImportInLine, _errorCount));
                    err.ShowEx();

                    using (var f = new System.Windows.Forms.SaveFileDialog())
                    {
                        f.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
                        f.RestoreDirectory = false;
                        f.FileName = "ErrorListImportCustomers";
                        if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            var newHeader = getHeader();
                            // The header is put back as the first line, so the saved error file
                            // has the template layout and can be corrected and imported again.
                            // DoWork makes a new list on each run, so this insert does not build
                            // up across imports.
                            _errorLine.Insert(0, newHeader);
                            File.WriteAllLines(f.FileName, _errorLine);
                        }
                    }
                }
                else
                {
                    var p = new PopUp(TypePopUp.OK, string.Format(Labels.ImportDone, _lineImported.ToString()));
                    p.ShowEx();
                }
            }));
            Search();
        }

        private void _progressBarRole_DoWork(object sender, DoWorkEventArgs e)
        {
            // Price groups are loaded once per import and matched per row.
            var allPriceGroups = _service.GetPriceGroups();
            var lines = FileHelper.ReadImportFiles(_importFilePath);
            string[] cols;
            CustomerModel cust;
            var i = -1;
            // Each line is worth percent of the bar. For 5 lines each Inc adds 20, and an empty
            // file gives 100 with no loop passes.
            var percent = lines.Length == 0 ? 100 : (double)100 / lines.Length;
            // The counters and error list are reset here, at the start of each run, because the
            // completion handler reads them afterwards.
            _errorLine = new List<string>();
            _errorCount = 0;
            _lineImported = 0;
            foreach (var line in lines)
            {
                i++;
                // Line index 0 is treated as the header and skipped without a progress increment.
                if (i == 0) continue;
                cols = line.Split(';');
                // Getheader's layout has 18 fields, so a row split on ';' into fewer parts cannot
                // fill every column. It is kept verbatim in the error list.
                if (cols.Length < 18)
                {
                    _errorLine.Add(line);
                    _errorCount++;
                    _progressBarRole.Inc(percent);
                    continue;
                }

                // Column 14 is matched to a price group name case-insensitively through ToUpper.
                // With no match the first group is used, which is null if the service returned
                // none.
                var priceGroup = cols[14].Trim();
                var pg = allPriceGroups.FirstOrDefault(f => f.PriceGroup.ToUpper() == priceGroup.ToUpper());
                if (pg == null)
                    pg = allPriceGroups.FirstOrDefault();

                // Column indices 0 to 17 follow the order written by getHeader. Both the creation
                // and update stamps get the current user and time.
                cust = new CustomerModel
                {
                    Customer = cols[0],
                    FiscalCode = cols[1],
                    VatNumber = cols[2],
                    IBAN = cols[3],
                    Country = cols[4],
                    City = cols[5],
                    Address = cols[6],
                    PostalCode = cols[7],
                    Email = cols[8],
                    Fax = cols[9],
                    Tel = cols[10],
                    Cell = cols[11],
                    WebSite = cols[12],
                    Bank = cols[13],
                    PriceGroup = pg,
                    Province = cols[15],
                    Pec = cols[16],
                    CodeSdi = cols[17],
                    CreatedBy = GlobalProperty.Instance().User,
                    CreationDate = DateTime.Now,
                    UpdateBy = GlobalProperty.Instance().User,
                    UpdateDate = DateTime.Now
                };

                // Once cancellation is requested, the remaining rows are not saved and are neither
                // counted as errors nor as imported. The loop still walks them, setting e.Cancel
                // and advancing the bar.
                if (!_progressBarRole.CancellationPending)
                {
                    try
                    {
                        cust = _service.AddOrUpdateCustomer(cust);
                        // A null result or an ID of 0 counts as a failed save. Only a returned ID
                        // above 0 counts as imported.
                        if (cust == null || cust.ID == 0)
                        {
                            _errorLine.Add(line);
                            _errorCount++;
                        }
                        else
                        {
                            _lineImported++;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A thrown save is logged and recorded as an error row, so one bad
                        // customer does not stop the rest of the file.
                        Logger.Error(ex);
                        _errorLine.Add(line);
                        _errorCount++;
                    }
                }
                else
                {
                    e.Cancel = true;
                }

                _progressBarRole.Inc(percent);
                // The index shown counts the header as 0. The first data row reports 1.
                _progressBarRole.CurrentOperation = string.Format(Labels.CurrentOperation, i.ToString());
            }
        }

        /// <summary>
        /// Every field, the last included, is followed by ';'. The template line therefore splits
        /// into 19 parts, and data rows written in the same style pass the 18-column check in
        /// DoWork.
        /// </summary>
        private string getHeader()
        {
            var newHeader = "";
            newHeader += "Customer;";
            newHeader += "FiscalCode;";
            newHeader += "VatNumber;";
            newHeader += "IBAN;";
            newHeader += "Country;";
            newHeader += "City;";
            newHeader += "Address;";
            newHeader += "PostalCode;";
            newHeader += "Email;";
            newHeader += "Fax;";
            newHeader += "Tel;";
            newHeader += "Cell;";
            newHeader += "WebSite;";
            newHeader += "Bank;";
            newHeader += "PriceGroup;";
            newHeader += "Province;";
            newHeader += "PEC;";
            newHeader += "CodiceSdi;";
            return newHeader;
        }
    }
}
