/*
 * A WPF page that lists payment types in a virtual grid and lets the user filter, add, edit,
 * delete, export and assign them to server slaves, all through a Service built on the injected
 * ClientManagerService. The constructor wires a PaymentTypesProvider to GetFilter, so every grid
 * fetch reads the current filter controls. The base class calls the hooks CreateButton,
 * CreateFastTabFilter, CreateVirtualNavigator and InitColumnsBinding. AfterLoad dereferences
 * _virtualNavigator, so the repeater must exist before it runs. Edit replaces one grid row with
 * the saved model, while add and delete reload the grid through Refresh.
 */
using Client.ObjectProviders;
using Client.Services;
using Common;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;

namespace Client.Modules._PaymentTypes
{
    public partial class PaymentTypes : PageAncestralNavigator
    {
        private      TextBox                        _txtPaymentType;
        private      ComboBox                       _cmbPaymentMethods;
        /// <summary>
        /// Set once in the constructor and only used to build _service.
        /// </summary>
        private readonly ClientManagerService                             _client;
        private      VirtualRepeater<PaymentTypesModel> _virtualNavigator;
        private PaymentTypesProvider                                      _provider;
        private Service                                                   _service;

        #region Constructor

        public PaymentTypes(string namePage, ClientManagerService clientManager) : base(CynerenLabels._Labels.Labels.PaymentTypes, CynerenLabels._Labels.Labels.PaymentTypes_Img, namePage, SolteRel.Utility.UtilityModules.CanAdd, SolteRel.Utility.UtilityModules.CanDelete)
        {
            InitializeComponent();

            _client   = clientManager;
            _service  = new Service(_client);
            // _service must be created first because the provider receives it. GetFilter is passed
            // as a delegate rather than a value, so filter changes made after construction still
            // reach each query.
            _provider = new PaymentTypesProvider(_service, GetFilter);
        }
        #endregion


        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            // Binding the method group _virtualNavigator.GetSelectedIds reads the field here, so a
            // null repeater would throw at this point rather than when the assign button is used.
            DrawingBtnAssingServerSlave(EntityType.PAYMENT_TYPE, _service.GetServerSlaves, _service.AssignServerSlave, _virtualNavigator.GetSelectedIds);
        }

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = CiD.AddButton(wrapPanel, CynerenLabels._Labels.Labels.Search, CynerenLabels._Labels.Labels.Search_Img, ButtonDictionary._500, ImageDictionary._20, LabelDictionary._17);
            _btnSearch.Click += btnSearchClick;
            // IsDefault lets the Enter key trigger the search button.
            _btnSearch.IsDefault = true;

            _btnClear = CiD.AddButton(wrapPanel, CynerenLabels._Labels.Labels.Clear, CynerenLabels._Labels.Labels.Clear_Img, ButtonDictionary._500, ImageDictionary._20, LabelDictionary._17);
            _btnClear.Click += btnClearClick;

            _btnAdd = CiD.AddButton(wrapPanel, CynerenLabels._Labels.Labels.Add, CynerenLabels._Labels.Labels.Add_Img, ButtonDictionary._500, ImageDictionary._20, LabelDictionary._17);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = CiD.AddButton(wrapPanel, CynerenLabels._Labels.Labels.Delete, CynerenLabels._Labels.Labels.Delete_Img, ButtonDictionary._500, ImageDictionary._20, LabelDictionary._17);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = CiD.AddButton(wrapPanel, CynerenLabels._Labels.Labels.Export, CynerenLabels._Labels.Labels.Export_Img, ButtonDictionary._500, ImageDictionary._20, LabelDictionary._17);
            _btnExport.Click += btnExportClick;
        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtPaymentType = CiD.AddTextBox(wrapPanel, CynerenLabels._Labels.Labels.PaymentType, TextBoxDictionary._0, LabelDictionary._21);
            _cmbPaymentMethods = CiD.AddComboBox(wrapPanel, CynerenLabels._Labels.Labels.PaymentMethod, LabelDictionary._21, ComboboxDictionary._0);
            // The combo is filled once, with every method the service returns for an empty filter.
            // It needs _service, which the constructor creates before this hook can run.
            CiD.AddSource(_cmbPaymentMethods, _service.GetPaymentMethods(new PaymentMethodsFilter()), "ID", "PaymentMethods");

        }

        protected override void CreateVirtualNavigator()
        {
            // Search is handed to the repeater so it can start a reload itself, and
            // InitColumnsBinding builds its grid columns.
            _virtualNavigator = new VirtualRepeater<PaymentTypesModel>(_provider, InitColumnsBinding, 100, true, Search);
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            var msg = Common.MessageDictionary.MessageDictonaryManager.Instance();

            // Only this checkbox column gets a handler, SelectorHandler. The EndMonth and
            // AutoClosed checkbox columns below pass null.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));
            
            gridView.Columns.Add(new DataGridColumnTxt("PaymentType", CynerenLabels._Labels.Labels.PaymentType, new DataGridLength(1, DataGridLengthUnitType.Star),true));
            gridView.Columns.Add(new DataGridColumnTxt("PaymentMethods", CynerenLabels._Labels.Labels.PaymentMethods, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("BeforeFirstRateDay", CynerenLabels._Labels.Labels.BeforeFirstRate, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("BetweenRateDay", CynerenLabels._Labels.Labels.BetweenRate, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("RateTotal", CynerenLabels._Labels.Labels.RateNumbers, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("EndMonth", CynerenLabels._Labels.Labels.EndMonth, new DataGridLength(1, DataGridLengthUnitType.Star), true, false,gridView, null));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("AutoClosed", CynerenLabels._Labels.Labels.AutoClosedPayment, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, gridView, null));
            
            // The edit and delete buttons are stored in base-class fields and raise OnClick for
            // the row the user clicked. The handlers then read CurrentItem to find that row.
            _btnEditRow = new DataGridColumnButtonCustom(CynerenLabels._Labels.Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary._100, false);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;
            
            _btnDeleteRow = new DataGridColumnButtonCustom(CynerenLabels._Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary._100, false);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;

        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke queues the change on the UI thread without waiting, so this can be
            // called from any thread. Two calls made in a row, as in Search, are applied in order,
            // and the last one wins.
            Dispatcher.BeginInvoke(new Action(delegate
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnAdd.IsEnabled = enable;
                _btnDeleteTop.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }));
        }

        protected override void ClearFieldFilter()
        {
            // The null checks let this run before CreateFastTabFilter has built the controls.
            if (_txtPaymentType != null)
                _txtPaymentType.Text = null;

            if (_cmbPaymentMethods != null)
                _cmbPaymentMethods.SelectedItem = null;

            _virtualNavigator?.Clear();
        }

        
        protected override GenericFilter GetFilter()
        {
            PaymentTypeFilter filter = null;
            // Invoke blocks until the UI thread has read the controls, because the provider may
            // call GetFilter from a worker thread. The filter is assigned inside the lambda and
            // returned only after Invoke completes.
            Dispatcher.Invoke((Action)(() =>
            {
                // With no combo selection, PaymentMethodsId stays null, so the query is not
                // limited to any payment method.
                filter = new PaymentTypeFilter()
                {
                    PaymentType      = _txtPaymentType.Text,
                    PaymentMethodsId = _cmbPaymentMethods.SelectedItem == null ? null : _cmbPaymentMethods?.SelectedValue.ToInt(),
                };
            }));

            return filter;
        }

        protected override void Search()
        {
            // Exceptions from Refresh are logged and swallowed, and finally re-enables the buttons
            // whether or not the refresh failed.
            try
            {
                ButtonEnable(false);

                _virtualNavigator.Refresh();

            }
            catch (Exception e)
            {
                Logger.Error(e);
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
        /// Asks for confirmation before checking for a current row, so with no row selected the
        /// user confirms and nothing happens.
        /// </summary>
        void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            if (!PopUp.ShowConfirmDelete())
                return;

            var paymentsModel = _virtualNavigator.CurrentItem;
            if (paymentsModel == null) return;

            if (_service.DeletePaymentType(new[]{ paymentsModel }))
            {
                // The reload runs on a thread-pool thread, and the provider reaches the UI
                // controls through GetFilter's Invoke.
                Task.Run(() =>
                {
                    _virtualNavigator.Refresh();
                });

                return;
            }

            // Shown only when the service reports that the delete failed.
            var pop = new PopUp(TypePopUp.ERROR, CynerenLabels._Labels.Labels.DeleteError, this, TextBlockDictionary._0, LabelDictionary._11, WindowsDictionary._1);
            pop.ShowEx();
        }

        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The record is fetched again by ID, so the wizard edits the service's copy rather
            // than the grid row. A null reply ends the handler silently.
            var paymentTypesModel = _service.GetPaymentType(((Models)_virtualNavigator.CurrentItem).ID)?.PaymentTypesModel;
            
            if (paymentTypesModel != null)
            {
                var saved = addOrUpdate(new _PaymentTipes.Wizard.Wizard_PaymentType(paymentTypesModel, CynerenLabels._Labels.Labels.WizardPaymentType, _service), CynerenLabels._Labels.Labels.Edit_Img.ToBitmap());
                // Only the saved row is replaced in the grid, with no full reload. A cancelled or
                // failed wizard returns null and leaves the grid unchanged.
                if (saved != null)
                    _virtualNavigator.UpdateGrid(saved);
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export<PaymentTypesModel>(_virtualNavigator);
        }

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // The confirmation shows the selected count even when it is zero. The Count check
            // below then makes a confirmed empty selection do nothing.
            var rows = _virtualNavigator.GetSelectedRow(false).Cast<PaymentTypesModel>().ToList();

            if (!PopUp.ShowConfirmDelete(rows.Count)) return;

            if (rows.Count > 0)
            {
                if (_service.DeletePaymentType(rows.ToArray()))
                {
                    // Unlike the row delete, this reloads synchronously on the calling thread.
                    Search();
                    return;
                }

                var pop = new PopUp(TypePopUp.ERROR, CynerenLabels._Labels.Labels.DeleteError, this, TextBlockDictionary._0, LabelDictionary._11, WindowsDictionary._1);
                pop.ShowEx();
            }
        }

        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // The saved model is discarded, and Search reloads the whole grid whether the wizard
            // was saved, cancelled or failed.
            addOrUpdate(new _PaymentTipes.Wizard.Wizard_PaymentType(new PaymentTypesModel(), CynerenLabels._Labels.Labels.WizardPaymentType, _service),
                        CynerenLabels._Labels.Labels.Edit_Img.ToBitmap());

            Search();
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // Both ButtonEnable calls only queue work on the dispatcher, while ClearFieldFilter
            // runs immediately in between.
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        /// <summary>
        /// Shows the wizard modally and returns the model the service saved. It returns null in
        /// three cases: the dialog is cancelled, the wizard yields no model, or the service returns
        /// null. The last two also show an error popup.
        /// </summary>
        PaymentTypesModel addOrUpdate(AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap logo)
        {
            var wizard = new PageWizard(this, ancestralStepWizard, CynerenLabels._Labels.Labels.Vats, logo, SolteRel.Utility.UtilityModules.CanSave, windowsDictionary: WindowsDictionary._8);
            if (wizard.ShowDialog().Value)
            {
                if (wizard.TryGetModel(out PaymentTypesModel m))
                {
                    // The service's reply replaces the wizard's model, so the caller receives what
                    // the service returned.
                    m = _service.AddOrUpdatePaymentType(m);
                    if (m == null)
                    {
                        var pop = new PopUp(TypePopUp.ERROR, CynerenLabels._Labels.Labels.AddOrUpdateError, this, TextBlockDictionary._0, LabelDictionary._11, WindowsDictionary._1);
                        pop.ShowEx();
                    }
                    else
                    {
                        return m;
                    }  
                }
                else
                {
                    var pop = new PopUp(TypePopUp.ERROR, CynerenLabels._Labels.Labels.AddOrUpdateError, this, TextBlockDictionary._0, LabelDictionary._11, WindowsDictionary._1);
                    pop.ShowEx();
                }
            }

            return null;
        }

        protected override void OnDispose()
        {
            // After this, _virtualNavigator and _provider are null, so any handler or Search call
            // that still runs would dereference null.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {
            
        }

    }
}
