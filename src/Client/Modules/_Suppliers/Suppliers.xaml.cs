/*
 * Shows suppliers in a virtualized grid filtered by society and import alias, and lets the user
 * add, edit, delete, export and bulk-import them from semicolon-separated CSV files. Queries go
 * through SuppliersProvider, which calls back into GetFilter for the current filter text, and
 * Search refreshes the grid through that provider. Add and edit open a wizard dialog and save its
 * model through the service. Import runs in two stages that share instance fields: the click
 * handler stores the chosen paths in _importFilePath and starts a background worker. The worker's
 * DoWork fills _errorLine, _errorCount and _lineImported, and its completion handler reads them to
 * report the result and then refreshes the grid.
 */
using Client.Modules._Suppliers.Wizard;
using Client.ObjectProviders;
using Client.Services;
using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.StringFormat;
using CR_ClientManagerService;
using NerpLabels._Labels;
using ServiceStack;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using VisualApplicationFramework.Progress_Bar;
using static VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnButtonCustom;
using TextBox = System.Windows.Controls.TextBox;
using Button = System.Windows.Controls.Button;

namespace Client.Modules._Suppliers
{
    /// <summary>
    /// Interaction logic for Suppliers.xaml
    /// </summary>
    public partial class Suppliers : PageAncestralNavigator
    {
        /// <summary>
        /// Filter text boxes, created in CreateFastTabFilter; they stay null until the base page
        /// calls that method.
        /// </summary>
        TextBox _txtSociety = null;
        TextBox _txtImportAlias = null;

        private Service _service;
        Button _btnImport = null;

        private VirtualRepeater<SupplierModel> _virtualNavigator;
        private SuppliersProvider _provider;

        private CR_ClientManagerService.ClientManagerService _client;

        private PopUpProgressBar _progressBarRole;


        /// <summary>
        /// Selected import file paths joined by '|'; written by onImport_Click and read by the
        /// worker in DoWork.
        /// </summary>
        private string _importFilePath;
        /// <summary>
        /// Raw CSV lines that failed to import, reset at the start of each DoWork run and written
        /// to the error file after completion.
        /// </summary>
        List<string> _errorLine;
        int _errorCount = 0;
        int _lineImported = 0;



        /// <summary>
        /// The provider receives GetFilter as a delegate rather than a filter value, so every query
        /// it runs reads the text boxes as they are at that moment.
        /// </summary>
        public Suppliers(string namePage, ClientManagerService clientManager)
        : base(Labels.Suppliers, Labels.Suppliers_Img, namePage, new CanAdd(SolteRel.Utility.UtilityModules.CanAdd), new CanDelete(SolteRel.Utility.UtilityModules.CanDelete), false)
        {
            InitializeComponent();

            _client = clientManager;
            _service = new Client.Services.Service(_client);
            _provider = new SuppliersProvider(_service, GetFilter);

        }

        /// <summary>
        /// Binds the grid's GetSelectedIds method group, so _virtualNavigator must already exist
        /// here; creating a delegate from a null instance would throw.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            base.DrawingBtnAssingServerSlave(Common.Enum.EntityType.Supplier, _service.GetServerSlaves, _service.AssignServerSlave, _virtualNavigator.GetSelectedIds);

        }


        /// <summary>
        /// Adds the toolbar buttons; Search is the default button, so Enter in a filter box
        /// triggers it.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {

            _btnSearch = CiD.AddButton(wrapPanel, Labels.Search,
                                        Labels.Search_Img,
                                        ButtonDictionary.Col6,
                                        ImageDictionary.Col1,
                                        LabelDictionary.Col3);
            _btnSearch.Click += btnSearchClick;
            _btnSearch.IsDefault = true;

            _btnClear = CiD.AddButton(wrapPanel, Labels.Clear,
                                        Labels.Clear_Img,
                                        ButtonDictionary.Col6,
                                        ImageDictionary.Col1,
                                        LabelDictionary.Col3);
            _btnClear.Click += btnClearClick;

            _btnAdd = CiD.AddButton(wrapPanel, Labels.Add,
                                        Labels.Add_Img,
                                        ButtonDictionary.Col6,
                                        ImageDictionary.Col1,
                                        LabelDictionary.Col3);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = CiD.AddButton(wrapPanel, Labels.Delete,
                                        Labels.Delete_Img,
                                        ButtonDictionary.Col6,
                                        ImageDictionary.Col1,
                                        LabelDictionary.Col3);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = CiD.AddButton(wrapPanel, Labels.Export,
                                        Labels.Export_Img,
                                        ButtonDictionary.Col6,
                                        ImageDictionary.Col1,
                                        LabelDictionary.Col3
                                       );
            _btnExport.Click += btnExportClick;


            _btnImport = CiD.AddButton(wrapPanel, Labels.Import,
                            Labels.Import_Img,
                            ButtonDictionary.Col6,
                            ImageDictionary.Col1,
                            LabelDictionary.Col3);
            _btnImport.Click += onImport_Click;

        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtSociety = CiD.AddTextBox(wrapPanel, Labels.Society, TextBoxDictionary.Col0, LabelDictionary.Col20);
            _txtImportAlias = CiD.AddTextBox(wrapPanel, Labels.ImportAlias, TextBoxDictionary.Col0, LabelDictionary.Col20);
        }

        protected override void CreateVirtualNavigator()
        {
            _virtualNavigator = new VirtualRepeater<SupplierModel>(_provider, InitColumnsBinding, 100, true, Search);

            DetailBlock.Children.Add(_virtualNavigator);
        }

        /// <summary>
        /// Binding paths are SupplierModel property names. Star widths share what is left after the
        /// 130 pixels of fixed columns: they total 10 stars, so Society gets 3/10 of that space and
        /// Address 2/10.
        /// </summary>
        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            Common.MessageDictionary.MessageDictonaryManager msg = Common.MessageDictionary.MessageDictonaryManager.Instance();

            // Checkbox column bound to Selected, which GetSelectedRow later uses to collect rows
            // for the bulk delete.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler,0));

            gridView.Columns.Add(new DataGridColumnTxt("Society", Labels.Society, new DataGridLength(3, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("VatNumber", Labels.VatNumber, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("City", Labels.City, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("Address", Labels.Address, new DataGridLength(2, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("PostalCode", Labels.PostalCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("ImportAlias", Labels.ImportAlias, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            // Shows ValueAccount with the currency string format.
            gridView.Columns.Add(new DataGridColumnTxt("ValueAccount", Labels.Value, new DataGridLength(1, DataGridLengthUnitType.Star),true,LR_StringFormat.CurrencyDateGridColumn));

            _btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Menu);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            _btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Menu);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;
        }

        /// <summary>
        /// Clears only the society text and the grid contents; the import alias text keeps its
        /// value.
        /// </summary>
        protected override void ClearFieldFilter()
        {
            if (_txtSociety != null)
            {
                _txtSociety.Text = null;
            }

            _virtualNavigator?.Clear();
        }

        /// <summary>
        /// Queues the change with BeginInvoke, so it can be called from any thread but returns
        /// before the buttons actually change. The import button is not among those toggled.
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
        /// Dispatcher.Invoke blocks until the UI thread has read both text boxes, so this method
        /// can be called from a worker thread without touching controls there.
        /// </summary>
        protected override GenericFilter GetFilter()
        {
            string suppliers = null;
            string importAlias = null;

            Dispatcher.Invoke(new Action(() =>
            {
                suppliers = _txtSociety?.Text;
                importAlias = _txtImportAlias.Text;
                
            }));

            // Empty text becomes an empty Society or ImportAlias in the filter; whether that
            // filters anything is decided by the service.
            GenericFilter filter = new SuppliersFilter("", null, false,false)
            {
                Society = suppliers,
                 ImportAlias = importAlias
            };

            return filter;
        }

        /// <summary>
        /// Errors from the refresh are logged and swallowed, and the buttons are re-enabled in
        /// every case.
        /// </summary>
        protected override void Search()
        {
            try
            {
                ButtonEnable(false);
                _virtualNavigator.Refresh();
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
            finally
            {
                ButtonEnable(true);
            }
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        /// <summary>
        /// Deletes the grid's current row after a confirmation for one item. The refresh after a
        /// successful delete runs on a thread-pool task, so this handler returns without waiting
        /// for it.
        /// </summary>
        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            if (!PopUp.ShowConfirmDelete(1))
                return;

            SupplierModel role = _virtualNavigator.CurrentItem;
            if (role != null)
            {
                if (_service.DeleteSuppliers(new SupplierModel[] { role }))
                {
                    Task.Run((() => { _virtualNavigator.Refresh(); }));
                }
                else
                {
                    PopUp pop = new PopUp(TypePopUp.Error, Labels.DeleteError, this);
                    pop.ShowEx();
                }
            }
        }

        /// <summary>
        /// Reloads the supplier by ID from the service instead of using the grid row, so the wizard
        /// edits the stored record. If the reload returns nothing, no wizard opens.
        /// </summary>
        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            SupplierModel supplier = _service.GetSuppliers(new SuppliersFilter("") { ID = _virtualNavigator.CurrentItem.ID })?.FirstOrDefault();

            if (supplier != null)
            {
                SupplierModel saved = addOrUpdate(new Wizard_Supplier(supplier, Labels.WizardSupplier, _service, _client), Labels.Edit_Img.ToBitmap());
                // Replaces the row in place with the saved model instead of running a full search.
                if (saved != null)
                    _virtualNavigator.UpdateGrid(saved);
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export<SupplierModel>(_virtualNavigator);
        }

        /// <summary>
        /// A null selection becomes an empty list. The confirmation is still shown with a count of
        /// zero, but nothing is deleted and no search runs in that case.
        /// </summary>
        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            IEnumerable selectedItem = _virtualNavigator.GetSelectedRow(false);
            List<SupplierModel> rolesSelected = selectedItem == null
                ? new List<SupplierModel>()
                : selectedItem.Cast<SupplierModel>().ToList();

            if (!PopUp.ShowConfirmDelete(rolesSelected.Count))
                return;

            if (rolesSelected.Count > 0)
            {
                // All selected suppliers go to the service in one call; success triggers a full
                // search, failure shows one error for the whole batch.
                if (_service.DeleteSuppliers(rolesSelected.ToArray()))
                {
                    Search();
                }
                else
                {
                    PopUp pop = new PopUp(TypePopUp.Error, Labels.DeleteError, this);
                    pop.ShowEx();
                }
            }
        }

        /// <summary>
        /// Refreshes the grid afterwards whether the wizard was saved, cancelled or failed.
        /// </summary>
        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            addOrUpdate(new Wizard_Supplier(new SupplierModel(), Labels.WizardSupplier, _service, _client), Labels.Edit_Img.ToBitmap());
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

        /// <summary>
        /// Shows the wizard as a modal dialog and returns the saved model from the service. It
        /// returns null when the dialog is cancelled, when the wizard yields no SupplierModel, or
        /// when the service returns null. The last two cases also show an error popup, so callers
        /// only need a null check.
        /// </summary>
        private SupplierModel addOrUpdate(AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap logo)
        {
            PageWizard pageWizard = new PageWizard(this, ancestralStepWizard, Labels.Suppliers, logo, new CanSave(SolteRel.Utility.UtilityModules.CanSave), false);

            if (pageWizard.ShowDialog().Value)
            {
                if (pageWizard.TryGetModel<SupplierModel>(out SupplierModel newModel))
                {
                    // Salvo gli aggiornamenti
                    newModel = _service.AddOrUpdateSupplier(newModel);

                    // Verifico se c'è stato un errore
                    if (newModel == null)
                    {
                        PopUp pop = new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this);
                        pop.ShowEx();
                    }
                    else
                    {
                        return newModel;
                    }
                }
                else
                {
                    PopUp pop = new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this);
                    pop.ShowEx();
                }
            }
            return null;
        }

        /// <summary>
        /// Disposes the grid and drops references to it and the provider.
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

        #region Import...
        /// <summary>
        /// Asks whether to create a template. Only a confirmed answer writes the header line to the
        /// chosen file and stops there. Any other answer, including a null DialogResult, goes to
        /// file selection. Cancelling that dialog returns without starting the worker. Exceptions
        /// thrown here are logged and not shown to the user.
        /// </summary>
        private void onImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PopUp pop = new PopUp(TypePopUp.Request, Labels.CreateTemplate, null, TextBlockDictionary.Col14);
                pop.ShowEx();

                if (pop.DialogResult ?? false == true)
                {
                    // query to create template
                    using (SaveFileDialog files = new SaveFileDialog())
                    {
                        files.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
                        files.RestoreDirectory = false;
                        files.FileName = "TemplateSuppliers";
                        if (files.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            string header = getHeader();
                            // The template holds only the header line, with no line break after
                            // it.
                            System.IO.File.WriteAllText(files.FileName, header);
                        }
                    }
                    return;
                }
                else
                {
                    using (OpenFileDialog files = new OpenFileDialog())
                    {
                        files.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
                        files.FilterIndex = 1;
                        files.RestoreDirectory = false;
                        files.Multiselect = true;
                        if (files.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // With several files selected, the names are joined with '|' into
                            // one string and split again when the import runs.
                            _importFilePath = string.Join("|", files.FileNames);
                        }
                        else
                        {
                            return;
                        }
                    }
                    // create progress bar 
                    _progressBarRole = new PopUpProgressBar(Labels.Import, Labels.Import_Img.ToBitmap(), true, true, false, "");
                    _progressBarRole.DoWork += _progressBarRole_DoWork;
                    _progressBarRole.RunWorkerCompleted += _progressBarRole_RunWorkerCompleted;
                    _progressBarRole.StartWorker(null);
                }
            }
            catch (Exception ex)
            { Common.Helper.Logger.Error(ex); }
        }

        /// <summary>
        /// Runs when the worker ends. An exception from DoWork takes priority over row errors.
        /// Otherwise, any failed row leads to a warning with the count and an offer to save the
        /// failed lines. With no failed row, the success popup shows the imported count. UI work is
        /// marshalled through Dispatcher.Invoke, and the grid is refreshed after every outcome.
        /// </summary>
        private void _progressBarRole_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            Dispatcher?.Invoke(new Action(() =>
            {
                if (e.Error != null)
                {
                    Common.Helper.Logger.Error(e.Error);
                    PopUp pop = new PopUp(TypePopUp.Error, e.Error.Message, null, TextBlockDictionary.Col14);
                    pop.ShowEx();
                }
                else if (_errorCount > 0)
                {
                    /// error imported
                    PopUp pop = new PopUp(TypePopUp.Warning, string.Format(Labels.ErrorImportInLine, _errorCount), null, TextBlockDictionary.Col14);
                    pop.ShowEx();
                    // query to save errorLine
                    using (SaveFileDialog files = new SaveFileDialog())
                    {
                        files.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
                        files.RestoreDirectory = false;
                        files.FileName = "ErrorList";
                        if (files.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            string header = getHeader();
                            // Puts the header first so the saved error file has the same layout as
                            // the template and can be corrected and imported again.
                            _errorLine.Insert(0, header);
                            System.IO.File.WriteAllLines(files.FileName, _errorLine);
                        }
                    }
                }
                else
                {
                    PopUp pop = new PopUp(TypePopUp.Success, string.Format(Labels.ImportDone, _lineImported.ToString()), null, TextBlockDictionary.Col14);
                    pop.ShowEx();
                }
            }));

            Search();
        }

        /// <summary>
        /// Reads every line of the selected files. It skips the first line as a header, maps each
        /// line of at least 15 fields to a new supplier, and saves it through the service one line
        /// at a time. Each line that fails is kept verbatim for the error file.
        /// </summary>
        private void _progressBarRole_DoWork(object sender, DoWorkEventArgs e)
        {
            SupplierModel _supplier = null;

            //Read file Line By Line
            string[] allLine = Common.Helper.FileHelper.ReadImportFiles(_importFilePath);

            int nLine = -1;
            // Progress step per line, computed over all lines including the header: for example, 5
            // lines give 20 per step. With no lines the loop does not run, so the 100 fallback is
            // never used.
            double value = allLine.Length == 0 ? 100 : 100.0 / allLine.Length;
            // Counters are reset here rather than in the click handler, so each run reports only
            // its own results.
            _errorLine = new List<string>();
            _errorCount = 0;
            _lineImported = 0;
            foreach (string myLine in allLine)
            {
                //read method
                nLine++;
                //first line jump it
                if (nLine == 0)
                {
                    continue;
                }
                // raed columns part
                var _column = myLine.Split(';');
                // Fields beyond the fifteenth are ignored. A line copied from the template ends
                // with ';' and splits into 16 fields. Blank short lines, such as a trailing empty
                // line, are skipped without counting as errors.
                if (_column.Length < 15)
                {
                    if (!string.IsNullOrWhiteSpace(myLine))
                    {
                        _errorLine.Add(myLine);
                        _errorCount++;
                    }
                }
                else
                // save line
                {
                    // Column positions must match the order produced by getHeader. Values are
                    // taken as they are, without trimming or validation; the service decides
                    // whether a record is acceptable.
                    _supplier = new SupplierModel()
                    {
                        Society = _column[0],
                        Referent = _column[1],
                        VatNumber = _column[2],
                        IBAN = _column[3],
                        Country = _column[4],
                        City = _column[5],
                        Address = _column[6],
                        PostalCode = _column[7],
                        Email = _column[8],
                        Fax = _column[9],
                        Tel = _column[10],
                        Cell = _column[11],
                        WebSite = _column[12],
                        Bank = _column[13],
                        Province = _column[14],
                        CreatedBy = GlobalProperty.Instance().User,
                        CreationDate = DateTime.Now,
                        UpdateBy = GlobalProperty.Instance().User,
                        UpdateDate = DateTime.Now,
                        Rebilling = false,
                        RebillingForId = null,
                        _IsImport = true
                    };
                    // Once cancellation is pending, well-formed lines are no longer sent and
                    // e.Cancel is set, but the loop keeps going. Those lines are counted neither
                    // as imported nor as errors, while short lines are still recorded as errors.
                    if (!_progressBarRole.CancellationPending)
                    {
                        try
                        {
                            _supplier = _service.AddOrUpdateSupplier(_supplier);
                            // A null result or an ID of 0 from the service counts as a failed
                            // save, the same as an exception.
                            if (_supplier == null || _supplier.ID == 0)
                            {
                                _errorLine.Add(myLine);
                                _errorCount++;
                            }
                            else
                            {
                                _lineImported++;
                            }
                        }
                        catch (Exception ex)
                        {
                            Common.Helper.Logger.Error(ex);
                            _errorLine.Add(myLine);
                            _errorCount++;
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
                // Runs for each line after the header, whether it was saved, rejected or skipped
                // by cancellation. The reported operation number is the line's index in the
                // combined input.
                _progressBarRole.Inc(value);
                _progressBarRole.CurrentOperation = string.Format(Labels.CurrentOperation, nLine.ToString());
            }
        }
        /// <summary>
        /// Builds the fifteen column names in the order DoWork reads them, each followed by ';'.
        /// Used both for the template and as the first line of the error file.
        /// </summary>
        private string getHeader()
        {
            string header = "";
            header += "Society;";
            header += "Referent;";
            header += "VatNumber;";
            header += "IBAN;";
            header += "Country;";
            header += "City;";
            header += "Address;";
            header += "PostalCode;";
            header += "Email;";
            header += "Fax;";
            header += "Tel;";
            header += "Cell;";
            header += "WebSite;";
            header += "Bank;";
            header += "Province;";

            return header;
        }

        #endregion
    }
}
