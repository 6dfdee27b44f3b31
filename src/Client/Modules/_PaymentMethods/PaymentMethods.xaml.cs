/*
 * Builds a searchable, virtualized list page for payment methods, with a fast-tab filter (a text
 * box and an enum combo box), a toolbar, and a grid with checkbox, text, edit and delete columns.
 * The constructor wraps the given ClientManagerService in a Service and hands it, with GetFilter
 * as a delegate, to a PaymentMethodsProvider. CreateVirtualNavigator passes that provider to a
 * VirtualRepeater that runs Search when opened. Add and edit open Wizard_PaymentMethod in a modal
 * PageWizard and save its model through the Service. Deletes also go through the Service and are
 * followed by a grid refresh.
 */
using Client.Modules._PaymentMethods.Wizard;
using Client.ObjectProviders;
using Client.Services;
using Common;
using Common.Enum;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using SolteRel.Utility;
using System;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using Common.Helper;
using NerpLabels._Labels;

namespace Client.Modules._PaymentMethods
{
    /// <summary>
    /// Interaction logic for PaymentMethods.xaml
    /// </summary>
    public partial class PaymentMethods : PageAncestralNavigator
    {
        /// <summary>
        /// Filter controls are created in CreateFastTabFilter and read by GetFilter and
        /// ClearFieldFilter, so both depend on that override having run.
        /// </summary>
        private TextBox _txtPaymentsMethods;
        private ComboBox _cmbFattElettPaymentType;

        // Client for service & stream 
        private readonly ClientManagerService _client;

        // Virtual scrollbar
        private VirtualRepeater<PaymentMethodsModel> _virtualNavigator;

        // Provider for data
        private PaymentMethodsProvider _provider;
        /// <summary>
        /// One Service instance is shared by the provider, the server-slave button, the deletes and
        /// every wizard opened from this page.
        /// </summary>
        private Service _service;
        #region Constructor

        public PaymentMethods(string namePage, ClientManagerService clientManager) :
            base(Labels.PaymentMethods,
                Labels.PaymentMethod_Img,
                namePage,
                UtilityModules.CanAdd,
                UtilityModules.CanDelete,
                false)
        {
            InitializeComponent();

            _client = clientManager;
            _service = new Service(_client);

            // GetFilter is passed as a delegate rather than a built filter. The provider therefore
            // reads the controls' current values each time it calls it, not their values at
            // construction.
            _provider = new PaymentMethodsProvider(_service, GetFilter);
        }
        #endregion
        #region Overrrides

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            // Uses _virtualNavigator.GetSelectedIds, so CreateVirtualNavigator must already have
            // run when AfterLoad fires. Otherwise this line dereferences null.
            base.DrawingBtnAssingServerSlave(EntityType.PaymentMethods, _service.GetServerSlaves, _service.AssignServerSlave, _virtualNavigator.GetSelectedIds);
        }
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            this._btnSearch = CiD.AddButton(wrapPanel, Labels.Search, Labels.Search_Img, ButtonDictionary.NoBorderLeftRight, ImageDictionary.ManagmentIcon, LabelDictionary.DefaultLabel);
            this._btnSearch.Click += new RoutedEventHandler(this.btnSearchClick);
            // IsDefault makes Enter in the filter fields trigger Search.
            this._btnSearch.IsDefault = true;

            this._btnClear = CiD.AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img, ButtonDictionary.NoBorderLeftRight, ImageDictionary.ManagmentIcon, LabelDictionary.DefaultLabel);
            this._btnClear.Click += new RoutedEventHandler(this.btnClearClick);
            this._btnAdd = CiD.AddButton(wrapPanel, Labels.Add, Labels.Add_Img, ButtonDictionary.NoBorderLeftRight, ImageDictionary.ManagmentIcon, LabelDictionary.DefaultLabel);
            this._btnAdd.Click += new RoutedEventHandler(this.btnAddClick);

            this._btnDeleteTop = CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img, ButtonDictionary.NoBorderLeftRight, ImageDictionary.ManagmentIcon, LabelDictionary.DefaultLabel);
            this._btnDeleteTop.Click += new RoutedEventHandler(this.btnDeleteTopClick);

            this._btnExport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img, ButtonDictionary.NoBorderLeftRight, ImageDictionary.ManagmentIcon, LabelDictionary.DefaultLabel);
            this._btnExport.Click += new RoutedEventHandler(this.btnExportClick);
        }
  
        

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtPaymentsMethods = CiD.AddTextBox(wrapPanel, Labels.PaymentMethod, TextBoxDictionary.DefaultBox, LabelDictionary.FastTabLabel);
            _cmbFattElettPaymentType = CiD.AddComboBox(wrapPanel, Labels.FattElettPaymentType, LabelDictionary.FastTabLabel);
            // The combo's items come from the FattElettPaymentType enum, and GetFilter converts
            // SelectedValue back to that enum.
            CiD.AddSourceEnum(_cmbFattElettPaymentType, typeof(FattElettPaymentType));
        }

        protected override void CreateVirtualNavigator()
        {

            // The methodOpen callback makes the repeater run Search itself when it opens.
            _virtualNavigator = new VirtualRepeater<PaymentMethodsModel>(_provider, InitColumnsBinding, 100, true, methodOpen: () => Search());
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
           Common.MessageDictionary.MessageDictonaryManager.Instance();

            // The checkbox column binds to the model's "Selected" property. Its state is what
            // GetSelectedRow returns for the toolbar delete.
            gridView.Columns.Add(
               new DataGridCheckBoxColumnCustom(
                "Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel),
                false, true,
                gridView, SelectorHandler
                ));

            gridView.Columns.Add(
                new DataGridColumnTxt(nameof(PaymentMethodsModel.PaymentMethods), Labels.PaymentMethod,
                          new DataGridLength(1, DataGridLengthUnitType.Star), isReadOnly: true)
                         );
            // The converter shows the enum member as text instead of its numeric value.
            gridView.Columns.Add(
                new DataGridColumnTxt(nameof(PaymentMethodsModel.FattElettPaymentType), Labels.FattElettPaymentType,
                          new DataGridLength(1, DataGridLengthUnitType.Star), isReadOnly: true,
                          converter: new Common.BindingConverter.BindConvEnumToText(typeof(FattElettPaymentType)))
                );

            // The edit and delete row buttons are stored in inherited fields and get new handlers
            // every time this initializer builds the columns.
            _btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel));

            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnEditRow);

            _btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel));
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnDeleteRow);
        }
        /// <summary>
        /// Buttons are disabled for the refresh and re-enabled in finally. An exception is logged
        /// and not rethrown, so callers such as the delete handlers continue normally.
        /// </summary>
        protected override void Search()
        {
            try
            {
                // Buttons are re-enabled whether Refresh returns normally or throws; errors are
                // logged.
                ButtonEnable(false);
                _virtualNavigator.Refresh();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
            finally
            {
                ButtonEnable(true);
            }
        }
        /// <summary>
        /// BeginInvoke queues the change on the UI thread and returns at once. Calls from any
        /// thread are allowed, and in Search the disable and enable are queued in that order, so
        /// the buttons end up enabled.
        /// </summary>
        protected override void ButtonEnable(bool enable)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this._btnSearch.IsEnabled = enable;
                this._btnClear.IsEnabled = enable;
                this._btnAdd.IsEnabled = enable;
                this._btnDeleteTop.IsEnabled = enable;
                this._btnExport.IsEnabled = enable;
            }));
        }

        protected override void ClearFieldFilter()
        {
            _txtPaymentsMethods.Text = null;
            _cmbFattElettPaymentType.SelectedValue = null;
             // The null-conditional call lets the filter be cleared before the navigator exists.
             _virtualNavigator?.Clear();
        }
        protected override GenericFilter GetFilter()
        {
            PaymentMethodsFilter ret = null;
            // Dispatcher.Invoke is synchronous. A caller on a background thread, such as the
            // Task.Run refresh in btnDeleteRow, can therefore read the WPF controls safely and
            // still get the filter back as a return value.
            Dispatcher.Invoke(new Action(() =>
            {
                // With no combo selection, SelectedValue is null, ToIntOrNull gives null, and
                // FattElettPaymentType is null. An empty text box passes its empty string through
                // unchanged.
                ret = new PaymentMethodsFilter(false, false) {
                    PaymentMethods = _txtPaymentsMethods.Text,
                    FattElettPaymentType = _cmbFattElettPaymentType.SelectedValue.ToIntOrNull().ToEnumOrNull<FattElettPaymentType>()
                };
            }));


            return ret;
        }

        protected override object GetVirtualNavigator() => _virtualNavigator;
        #endregion

        #region UpperDg Events

        #region Lower dattaGrid win it's not NullClass
        /// <summary>
        /// The user is asked to confirm before anything else. A refusal returns without reading the
        /// current row.
        /// </summary>
        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            if (!PopUp.ShowConfirmDelete())
                return;

            PaymentMethodsModel payem = _virtualNavigator.CurrentItem as PaymentMethodsModel;

            if (payem != null)
            {
                if (_service.DeletePaymentMethods(payem))
                {
                    // The refresh runs on a thread-pool thread, which is why GetFilter marshals to
                    // the dispatcher.
                    Task.Run(() =>
                    {
                        this._virtualNavigator.Refresh();
                    });
                }
                else
                {
                    
                    PopUp pop = new PopUp(TypePopUp.ERROR, Labels.DeleteError, this);
                    
                    pop.ShowEx();
                }
                     
            }
        }
        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // Reloads the row from the service by ID, so the wizard edits the service's copy
            // rather than the grid's instance. A null response or null PayemMethod skips editing.
            PaymentMethodsModel currItem = _service.GetPaymentMethod(_virtualNavigator.CurrentItem.ID)?.PayemMethod;
            
            if (currItem != null)
            {
                
                // The grid is updated only with the model saved by the service.
                PaymentMethodsModel saved = addOrUpdate(new Wizard_PaymentMethod(_service, currItem, Labels.WizardPaymentMethod), Labels.Edit_Img.ToBitmap());

                // When the wizard is cancelled or the save fails, addOrUpdate returns null and the
                // grid row is left as it was.
                if (saved != null)
                    _virtualNavigator.UpdateGrid(saved);

            }
        }
        #endregion

        #region Upper dataGrid win it's NullClass abstratct
        private void btnExportClick(object sender, RoutedEventArgs e)
        {
             this.Export<PaymentMethodsModel>(_virtualNavigator);
        }
        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // All checked rows are collected and sent to the service in one call. On success
            // Search reloads the grid; on failure nothing is refreshed and an error popup appears.
            var list = _virtualNavigator.GetSelectedRow(false).Cast<PaymentMethodsModel>().ToList();

            if (!PopUp.ShowConfirmDelete(list.Count))
                return;

            if (list.Count > 0)
            {
                if (_service.DeletePaymentMethods(list.ToArray()))
                    Search();
                else
                {
                    PopUp pop = new PopUp(TypePopUp.ERROR, Labels.DeleteError, this);
                    pop.ShowEx();
                }
              
            }
        }
        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // A fresh model has ID 0, so the wizard opens in its new-item mode. The returned model
            // is not used, and Search reloads the grid whether the save succeeded or not.
            addOrUpdate(new Wizard_PaymentMethod(_service, new PaymentMethodsModel(), Labels.WizardPaymentMethod), Labels.Edit_Img.ToBitmap());
            Search();
        }
        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            this.ButtonEnable(false);
            this.ClearFieldFilter();
            this.ButtonEnable(true);
        }
        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }
        #endregion
        #region Method Criteria

        /// <summary>
        /// Shows the wizard modally and returns the model as saved by the service. It returns null
        /// when the dialog is not confirmed, when no PaymentMethodsModel can be taken from the
        /// page, or when the service returns null. The last two cases also show an error popup.
        /// </summary>
        private PaymentMethodsModel addOrUpdate(AncestralStepWizard ancestralStepWizard, Bitmap logo)
        {
            PageWizard page = new PageWizard(this, ancestralStepWizard, Labels.Vats, logo, canSave: UtilityModules.CanSave, windowsDictionary: WindowsDictionary.GenericPopupBig);

            bool? result = page.ShowDialog();

            if (result.Value)
            {
                if (page.TryGetModel(out PaymentMethodsModel paymentmethod))
                {
                    // The service's return value replaces the wizard's model, so callers receive
                    // what was actually saved.
                    paymentmethod = _service.AddOrUpdatePaymentMethod(paymentmethod);

                    if (paymentmethod == null)
                    {
                        PopUp pop = new PopUp(TypePopUp.ERROR, Labels.AddOrUpdateError, this);
                        pop.ShowEx();
                    }
                    else
                    {
                        return paymentmethod;
                    }

                }
                else
                {
                    PopUp pop = new PopUp(TypePopUp.ERROR, Labels.AddOrUpdateError, this);
                    pop.ShowEx();
                }
            }

            return null;
        }

        #endregion
        #endregion
        #region Dispose

        /// <summary>
        /// Disposes the repeater and drops the references to it and to the provider, so methods
        /// that use _virtualNavigator must not run after this.
        /// </summary>
        protected override void OnDispose()
        {
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }
        protected override void OnFinalize()
        {
            //Finalizer methods
        }

        #endregion
    }
}
