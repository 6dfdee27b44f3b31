/*
 * Builds a tabbed editor for the server-wide configuration, fills it from the service, and writes
 * the edits back. AfterLoad fetches the ServerConfigModel, the lookup lists (price groups,
 * warehouses, nations, payment types, departments) and the alert settings. It then calls
 * drawing(), which creates one tab per area, and each drawing method pushes model values into its
 * controls. Save runs validate(), copies the controls back into the model except the few bound to
 * it directly, sends the model through AddOrUpdateServerConfig, adopts the returned model and then
 * saves the alert settings as a separate call. Close asks to save when the model's IsChanged flag
 * or the alert change flag is set.
 */
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Model;
using Common.Model.Filter;
using _Labels = NerpLabels._Labels.Labels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VisualApplicationFramework;
using static VisualApplicationFramework.CiD;
using Common.Helper.Extention;
using Common.Service.ServiceModel.Avvisi;

namespace Client.Modules._ServerConfig
{
    public partial class ServerConfig : PageAncestral
    {
        /// <summary>
        /// Tab host created by drawing(); each tab item is added to it in the order the drawing
        /// methods run, which is the order the tabs appear.
        /// </summary>
        private TabControl _tab;
        private TabItem _tabAccountingAccount;
        private TabItem _tabCeDi;
        private TabItem _tabSellSetting;
        private TabItem _tabSocietySetting;
        private TabItem _tabGeneralSetting;
        private TabItem _tabRestaurantSetting;

        /// <summary>
        /// Self-order limit controls are created only when the licence includes the restaurant
        /// module. Otherwise they stay null, which save() checks before reading them.
        /// </summary>
        private Xceed.Wpf.Toolkit.IntegerUpDown _intSelfOrderMaxDishesGlobal;
        private Xceed.Wpf.Toolkit.IntegerUpDown _intSelfOrderIntervalMinutesGlobal;
        private Xceed.Wpf.Toolkit.IntegerUpDown _intSelfOrderMaxPerItemPerCoverGlobal;
        // Avvisi intelligenti
        private Xceed.Wpf.Toolkit.IntegerUpDown _intAvvisiLottiCritici, _intAvvisiLottiImportanti, _intAvvisiScaduti, _intAvvisiPagamenti, _intAvvisiPromo, _intAvvisiRipetiOre;
        /// <summary>
        /// Alert credit threshold. Unlike the integer alert controls, it gets a lower bound of 0
        /// and no upper bound.
        /// </summary>
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblAvvisiCreditoIa;
        /// <summary>
        /// Alert settings reply read in AfterLoad. It may be null, and its Disponibili flag decides
        /// whether the alert controls are editable and whether salvaAvvisi sends anything.
        /// </summary>
        private ImpostazioniAvvisiResponse _impostazioniAvvisi;
        /// <summary>
        /// Dirty flag for the alert tab, kept apart from the model's IsChanged because those
        /// controls do not belong to ServerConfigModel. Any alert control's ValueChanged sets it,
        /// and it is cleared after drawing and after a successful alert save; the close button
        /// reads it.
        /// </summary>
        private bool _avvisiCambiati;

        /// <summary>
        /// Save and Close buttons, created by createButton in the strip docked above the tabs.
        /// </summary>
        private Button _btnSave, _btnClose;

        /// <summary>
        /// Combos sourced from lookup arrays hold the record ID as SelectedValue, and enum combos
        /// hold the enum's integer value; save() converts them back with ToLongOrNull, ToIntOrNull
        /// or ToEnumOrNull.
        /// </summary>
        private ComboBox _cmbDefaultPriceGroup,
                _cmbPriceGroupBO,
                _cmbDefaultWarehouse,
                _cmbServerType,
                _cmbSuppliersAccounting,
                _cmbVatsAccounting,
                _cmbCustomersAccounting,
                _cmbWarehousesAccounting,
                _cmbCeDiType,
                _cmbCeDiPriceGroup,
                _cmbCeDiSupplier,
                _cmbSellImportType,
                _cmbElectronicPriceType,
                _cmbFidelityEngine;

        /// <summary>
        /// Checkboxes are read back with IsChecked.GetValueOrDefault(), so an indeterminate state
        /// is stored as false.
        /// </summary>
        private CheckBox _chkCeDiSync,
                _chkCeDiAutoImport,
                _chkSellImport,
                _chkAutoConfirmed,
                _chkFattElettRefTicketInLine,
                _chkAutoGenerationImportDocument,
                _chkAutoGenerationXmlCustomerInvoice,
                _chkBreakdownBuyCost,
                _chkElectronicPriceEnabled,
                _chkAutoCloseSellDocument,
                _chkSellToFile,
                _chkFidelityEnabled,
                _chkCeDiImportExternalBarcode,
                _chkCeDiImportPlu,
                _chkCouponPromoIn,
                _chkCouponPromoOut;

        /// <summary>
        /// Path and text fields are copied verbatim into the model on save. Those with a paired
        /// browse button can also be filled from a file or folder picker.
        /// </summary>
        private TextBox _txtCeDiImportItemVarFilePath,
                _txtCeDiImportItemsFilePath,
                _txtCeDiImportPromoFilePath,
                _txtCeDiImportDocumentsFilePath,
                _txtCeDiImportItemVarFileCommandPath,
                _txtCeDiImportItemsFileCommandPath,
                _txtCeDiImportPromoFileCommandPath,
                _txtCeDiImportDocumentsFileCommandPath,
                _txtAutoGenerationXmlCustomerInvoiceDirectoryOut,
                _txtFidelityEndpoin,
                _txtFidelitySocietyCode,
                _txtFidelityUsername,
                _txtCeDiCode,
                _txtSellImportPath,
                _txtSellDailyClosing,
                _txtSellFileDirectory,
                _txtAddressHO,
                _txtCeDiImportBarcodeFilePath,
                _txtCeDiRifattFilePath,
                _txtCeDiImportBarcodeFileCommandPath,
                _txtCeDiRifattFileCommandPath,
                _txtCeDiSendOrderCommandPath;

        /// <summary>
        /// Browse buttons paired with the path text boxes. Their Click handlers come from
        /// setFilePath or setDirectory, and each handler writes only to its own text box.
        /// </summary>
        private Button _btnCeDiImportItemVarFilePath,
                _btnCeDiImportItemsFilePath,
                _btnCeDiImportPromoFilePath,
                _btnCeDiImportDocumentsFilePath,
                _btnCeDiImportItemVarFileCommandPath,
                _btnCeDiImportItemsFileCommandPath,
                _btnCeDiImportPromoFileCommandPath,
                _btnCeDiImportDocumentsFileCommandPath,
                _btnAutoGenerationXmlCustomerInvoiceDirectoryOut,
                _btnCeDiImportBarcodeFilePath,
                _btnCeDiRifattFilePath,
                _btnCeDiImportBarcodeFileCommandPath,
                _btnCeDiRifattFileCommandPath,
                _btnCeDiSendOrderCommandPath,
                _btnSellFileDirectory,
                _btnSellDailyClosing;

        /// <summary>
        /// Company identity, location and SDI fields on the society tab, copied back as plain text
        /// in save().
        /// </summary>
        private TextBox _txtSocietyName,
                _txtSocietyVatCode,
                _txtSocietyProvince,
                _txtSocietyCity,
                _txtSocietyAddress,
                _txtSocietyAddressNo,
                _txtSocietyPostalCode,
                _txtSocietyEmail,
                _txtSocietyFax,
                _txtSocietyTel,
                _txtSocietySdiCodeTrasmission,
                _txtSocietySdiTrasmissionFormat,
                _txtSocietyIBAN;

        /// <summary>
        /// _cmbSocietyCountry uses the nation code as SelectedValue, so the model stores the code
        /// string rather than an ID.
        /// </summary>
        private ComboBox _cmbSellPriceGroup,
                _cmbSocietySdiFiscalFormat,
                _cmbSocietyCountry;

        private TextBox _txtSendVariationCashPath,
                _txtSendVariationBalancePath,
                _txtSendVariationRemoteCash,
                _txtElectronicPriceUsername,
                _txtElectronicPriceAddress,
                _txtCouponAdditionalText;

        /// <summary>
        /// Password boxes are filled through the Password property and read back the same way,
        /// because PasswordBox has no bindable text.
        /// </summary>
        private PasswordBox _pswElectronicPricePassword,
                _pswFidelityPassword;

        /// <summary>
        /// Nullable numeric inputs; save() puts their Value into the model unchanged, including
        /// null when the box is empty.
        /// </summary>
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblValueForPoint,
                _dblCouponLevel,
                _dblCouponValue,
                _dblCouponLevelToUse;

        /// <summary>
        /// Coupon date pickers; save() keeps only the date part of each selection.
        /// </summary>
        private DatePicker _dtpCouponValidityFrom,
                _dtpCouponValidityTo,
                _dtpCouponEnabledFrom,
                _dtpCouponEnabledTo;

        /// <summary>
        /// Default payment-type combos, all sourced from the same _paymentTypes array and saved as
        /// nullable long IDs.
        /// </summary>
        private ComboBox _cmbPaymentCash,
                _cmbPaymentElectronic,
                _cmbPaymentFidelity,
                _cmbPaymentCredits,
                _cmbPaymentTicket,
                _cmbPaymentCoupon;


        private CheckBox _chkAutoConfirmCustInvoiceFromCashBarrier,
                _chkEnabledCoupon,
                _chkOnlyOneCouponForTicket,
                _chkCouponAsDiscount;

        private TextBox _txtCouponBrandIn,
                _txtCouponBrandOut;

        /// <summary>
        /// Multi-select department pickers for coupon in and out; their selections are saved as
        /// arrays of department IDs.
        /// </summary>
        private Xceed.Wpf.Toolkit.CheckComboBox _cmbCouponDepartmentIn,
                _cmbCouponDepartmentOut;

        /// <summary>
        /// Static, so it is shared by every ServerConfig instance. AfterLoad replaces it with a
        /// fresh copy and a successful save replaces it with the server's reply. Bindings, the
        /// filter builders and the close check all read whichever instance is current.
        /// </summary>
        private static ServerConfigModel _serverConfigModel;
        /// <summary>
        /// Service wrapper built in the constructor around the client; all reads and writes on this
        /// page go through it.
        /// </summary>
        private Services.Service _service;

        /// <summary>
        /// Lookup arrays loaded once in AfterLoad and used as item sources. They must be filled
        /// before drawing() runs, because the drawing methods read them.
        /// </summary>
        private DepartmentModel[] _departments;
        private PriceGroupsModel[] _priceGroups;
        private WarehouseModel[] _warehouses;
        private NationModel[] _nations;
        private PaymentTypesModel[] _paymentTypes;

        private CR_ClientManagerService.ClientManagerService _client;
        /// <summary>
        /// While true, the account, price-group and supplier filter builders also narrow the search
        /// to the ID stored in the model. AfterLoad sets it to false once drawing has finished.
        /// </summary>
        private bool isStartup;
        /// <summary>
        /// Only wires the client, the service and the page header. Data loading and control
        /// creation wait for AfterLoad, so the control and lookup fields are unset until then.
        /// </summary>
        public ServerConfig(string namePage, CR_ClientManagerService.ClientManagerService client) : base(namePage)
        {
            InitializeComponent();
            this._client = client;
            this._service = new Services.Service(_client);
            SuperMain(this, _Labels.ServerConfig, _Labels.ServerConfig_Img);
            TopBlock.LastChildFill = true;
        }

        /// <summary>
        /// The steps run in a fixed order: the button strip is docked first, then all data is
        /// loaded, then drawing() builds the tabs, and finally the flags are cleared so the page
        /// starts unmodified.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            DockPanel DetailDock = DetailBlock;
            DetailDock.LastChildFill = true;
            // createButton docks its strip to the top; with LastChildFill set, the tab control
            // that drawing() adds later takes the remaining space.
            createButton(DetailDock);
            // The returned model feeds every drawing method except drawingAvvisi and is the source
            // object for the bindings.
            _serverConfigModel = _service.GetServerConfig(new ServerConfigFilter(false, false));
            _priceGroups = _service.GetPriceGroups(new PriceGroupsFilter { All = true });
            _warehouses = _service.GetWarehouses(new WarehouseFilter { All = true });
            _nations = _service.GetNations(new NationsFilter { All = true });
            _paymentTypes = _service.GetPaymentTypes(new PaymentTypeFilter { All = true });
            _departments = _service.GetDepartments(new DepartmentFilter { All = true });
            // The out value is discarded. A null result is handled in drawingAvvisi, which then
            // shows default values with the controls disabled.
            _impostazioniAvvisi = _service.GetImpostazioniAvvisi(out _);
            drawing();
            // From here on the filter builders stop adding the stored ID and search only by the
            // typed text.
            isStartup = false;
            // Cleared after the controls are filled, so any change recorded while populating them
            // does not trigger the save prompt on close.
            _serverConfigModel.IsChanged = false;

        }

        /// <summary>
        /// Builds the top toolbar inside a scroll viewer and attaches the Save and Close handlers.
        /// </summary>
        private void createButton(DockPanel mainObject)
        {
            ScrollViewer scrollViewer = AddScrollView(mainObject, ScrollViewDictionary.Top);
            WrapPanel WrapPanelButtons = AddWrapPanel(AddStackPanel(scrollViewer, StackPanelDictionary.h35, false), WrapPanelDictionary.h35BorderWpClass);
            // Without this the strip would take the DockPanel's default Left dock instead of
            // sitting above the tabs.
            DockPanel.SetDock(scrollViewer, Dock.Top);
            _btnSave = AddButton(WrapPanelButtons, _Labels.Save, _Labels.Save_Img, ButtonDictionary.h35WpClass, ImageDictionary.h25Class, LabelDictionary.h25WpImg);
            _btnSave.Click += _btnSave_Click;
            _btnClose = AddButton(WrapPanelButtons, _Labels.Close, _Labels.Close_Img, ButtonDictionary.h35WpClass, ImageDictionary.h25Class, LabelDictionary.h25WpImg);
            _btnClose.Click += _btnClose_Click;
        }

        /// <summary>
        /// Creates the tab control and then each tab in call order. The restaurant tab depends on
        /// the licence carried by the session token, so its controls may never exist.
        /// </summary>
        private void drawing()
        {
            _tab = AddTabControl(DetailBlock);

            drawingGeneralSetting();
            drawingCeDi();
            drawingCommunicationsSetting();
            drawingSocietySetting();
            // If the licence lacks the restaurant module, the self-order up-downs are not created,
            // and save() leaves the model's self-order limits as they were loaded.
            if (GlobalProperty.Instance().Token.License.HasRestaurant())
            {
                drawingRestaurantSetting();
            }
            drawingAvvisi();
        }

        /// <summary>
        /// Gives a tab a bottom-scrolling viewer with a bordered wrap panel inside, and returns
        /// that wrap panel, where each tab places its group boxes.
        /// </summary>
        private static WrapPanel contenutoScheda(TabItem tab) =>
            AddWrapPanel(AddScrollView(tab, ScrollViewDictionary.Bottom), WrapPanelDictionary.BorderClass);

        /// <summary>
        /// Builds the alert tab from the alert settings reply. When the reply is null or not
        /// available, defaults from a new ImpostazioniAvvisiModel are shown and every control is
        /// disabled. A text block below the controls tells which case applies.
        /// </summary>
        private void drawingAvvisi()
        {
            var wrapPanelGroup = AddWrapPanel(AddGroupBox(contenutoScheda(AddTabItem(_tab, _Labels.Alerts)), _Labels.Alerts),
                WrapPanelDictionary.h35BorderClass);
            var impostazioni = _impostazioniAvvisi?.Impostazioni ?? new ImpostazioniAvvisiModel();
            var disponibili = _impostazioniAvvisi?.Disponibili ?? false;
            // Local factory for the integer alert controls. It applies the range, initial value,
            // tooltip and enabled state, then hooks ValueChanged to mark the tab as changed. The
            // handler is attached after Value is set, so the initial value does not flag a change.
            Func<string, string, int?, int, int, Xceed.Wpf.Toolkit.IntegerUpDown> intUpDown =
                (testo, aiuto, valore, minimo, massimo) =>
                {
                    var upDown = AddIntegerUpDownBase(wrapPanelGroup, testo);
                    upDown.Minimum = minimo;
                    upDown.Maximum = massimo;
                    upDown.Value = valore;
                    upDown.ToolTip = aiuto;
                    upDown.IsEnabled = disponibili;
                    upDown.ValueChanged += (o, e) => _avvisiCambiati = true;
                    return upDown;
                };
            // Both lot thresholds allow 0 to 365. validate() also requires the warning value to be
            // greater than the critical one: critical 30 with warning 30 is rejected, while
            // warning 60 is accepted.
            _intAvvisiLottiCritici = intUpDown(_Labels.AlertSetLotsCritical, _Labels.AlertSetLotsHint, impostazioni.LottiCritici, 0, 365);
            _intAvvisiLottiImportanti = intUpDown(_Labels.AlertSetLotsWarning, _Labels.AlertSetLotsHint, impostazioni.LottiImportanti, 0, 365);
            // The settings values are nullable and go straight into Value, so an unset setting
            // shows as an empty box and is saved back as null. The overdue and repeat settings
            // start at 1 instead of 0.
            _intAvvisiScaduti = intUpDown(_Labels.AlertSetOverdue, _Labels.AlertSetOverdueHint, impostazioni.Scaduti, 1, 365);
            _intAvvisiPagamenti = intUpDown(_Labels.AlertSetPayments, _Labels.AlertSetPaymentsHint, impostazioni.Pagamenti, 0, 365);
            _intAvvisiPromo = intUpDown(_Labels.AlertSetPromo, _Labels.AlertSetPromoHint, impostazioni.Promo, 0, 365);
            _intAvvisiRipetiOre = intUpDown(_Labels.AlertSetRepeat, _Labels.AlertSetRepeatHint, impostazioni.RipetiCriticiOre, 1, 168);
            // Built by hand rather than through the factory because it is a DoubleUpDown. It gets
            // the same enabled state and change hook, but no maximum.
            _dblAvvisiCreditoIa = AddDoubleUpDown(wrapPanelGroup, _Labels.AlertSetCredit);
            _dblAvvisiCreditoIa.Minimum = 0;
            _dblAvvisiCreditoIa.Value = impostazioni.CreditoIaSotto;
            _dblAvvisiCreditoIa.ToolTip = _Labels.AlertSetCreditHint;
            _dblAvvisiCreditoIa.IsEnabled = disponibili;
            _dblAvvisiCreditoIa.ValueChanged += (o, e) => _avvisiCambiati = true;
            // Chooses the footer text. Available settings get the usage hint, a null reply shows
            // AlertsServerNotUpdated, and a reply with Disponibili false shows
            // AlertsSettingsMissing.
            AddTextBlock(wrapPanelGroup, disponibili
                ? _Labels.AlertsSettingsHint
                : _impostazioniAvvisi == null
                    ? _Labels.AlertsServerNotUpdated
                    : _Labels.AlertsSettingsMissing, TextBlockDictionary.Wrap);
            // Starts the tab unmodified, so opening and closing the page without edits does not
            // prompt to save.
            _avvisiCambiati = false;
        }

        /// <summary>
        /// Shows the global self-order limits from the model, each with a minimum of 0 and no
        /// maximum. save() writes them back and turns an empty box into 0.
        /// </summary>
        private void drawingRestaurantSetting()
        {
            _tabRestaurantSetting = AddTabItem(_tab, _Labels.RestaurantSetting);
            WrapPanel wrpLimitsCompany = AddWrapPanel(AddGroupBox(contenutoScheda(_tabRestaurantSetting), _Labels.SelfOrderLimits), WrapPanelDictionary.h35BorderClass);
            _intSelfOrderMaxDishesGlobal = AddIntegerUpDownBase(wrpLimitsCompany, _Labels.SelfOrderMaxDishes);
            _intSelfOrderMaxDishesGlobal.Minimum = 0;
            _intSelfOrderMaxDishesGlobal.Value = _serverConfigModel.SelfOrderMaxDishesGlobal;
            _intSelfOrderIntervalMinutesGlobal = AddIntegerUpDownBase(wrpLimitsCompany, _Labels.SelfOrderIntervalMinutes);
            _intSelfOrderIntervalMinutesGlobal.Minimum = 0;
            _intSelfOrderIntervalMinutesGlobal.Value = _serverConfigModel.SelfOrderIntervalMinutesGlobal;
            _intSelfOrderMaxPerItemPerCoverGlobal = AddIntegerUpDownBase(wrpLimitsCompany, _Labels.SelfOrderMaxPerItemPerCover);
            _intSelfOrderMaxPerItemPerCoverGlobal.Minimum = 0;
            _intSelfOrderMaxPerItemPerCoverGlobal.Value = _serverConfigModel.SelfOrderMaxPerItemPerCoverGlobal;
            AddTextBlock(wrpLimitsCompany, _Labels.SelfOrderLimitsGlobalHint);
        }

        /// <summary>
        /// Builds the general tab: server type and head-office settings, default price group and
        /// warehouse, points value, supplier and customer invoice options, default payment types
        /// and coupon rules. Each control is created first and then filled from the model.
        /// </summary>
        private void drawingGeneralSetting()
        {
            _tabGeneralSetting = AddTabItem(_tab, _Labels.GeneralSetting);
            WrapPanel scrollContent = contenutoScheda(_tabGeneralSetting);
            WrapPanel wrpGeneral = AddWrapPanel(AddGroupBox(scrollContent, _Labels.General), WrapPanelDictionary.h35BorderClass);
            _cmbServerType = AddComboBox(wrpGeneral, _Labels.ServerType);
            AddSourceEnum(_cmbServerType, typeof(ServerType));

            StackPanel stackPanelAddressHO = AddStackPanel(wrpGeneral, StackPanelDictionary.h55);
            _txtAddressHO = AddTextBox(stackPanelAddressHO, _Labels.AddressHO);
            _txtAddressHO.Text = _serverConfigModel.AddressHO;

            // Server type and head-office address are editable only if both Shift and Control are
            // held at the moment this tab is drawn. With either key released, both stay disabled
            // for the life of the page.
            if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) || !Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                _cmbServerType.IsEnabled = false;
                _txtAddressHO.IsEnabled = false;
            }

            _cmbDefaultPriceGroup = AddComboBox(wrpGeneral, _Labels.DefaultPriceGroup);
            AddSource(_cmbDefaultPriceGroup, _priceGroups, "ID", "PriceGroup");
            _cmbDefaultPriceGroup.SelectedValue = _serverConfigModel.DefaultPriceGroup;

            StackPanel stackPanelPriceGroupBo = AddStackPanel(wrpGeneral, StackPanelDictionary.h55);
            _cmbPriceGroupBO = AddComboBox(stackPanelPriceGroupBo, _Labels.PriceGroupBO);
            AddSource(_cmbPriceGroupBO, _priceGroups, "ID", "PriceGroup");
            _cmbPriceGroupBO.SelectedValue = _serverConfigModel.PriceGroupBO;
            // The back-office price group is shown read-only and is not written back by save().
            _cmbPriceGroupBO.IsEnabled = false;

            _cmbDefaultWarehouse = AddComboBox(wrpGeneral, _Labels.DefaultWarehouse);
            AddSource(_cmbDefaultWarehouse, _warehouses, "ID", "Warehouse");
            _cmbDefaultWarehouse.SelectedValue = _serverConfigModel.DefaultWarehouse;

            _dblValueForPoint = AddDoubleUpDown(wrpGeneral, _Labels.ValueForPoint);
            _dblValueForPoint.Value = _serverConfigModel.ValueForPoints;

            // Shows the head-office address and back-office price group only for the HO server
            // type. For Salumeria the handler also disables the default warehouse and price group.
            // The handler has no branch that enables them again.
            _cmbServerType.SelectionChanged += (sender, e) =>
            {
                if (_cmbServerType.SelectedValue.ToIntOrNull() != (int)ServerType.HO)
                {
                    stackPanelAddressHO.Visibility = System.Windows.Visibility.Collapsed;
                    stackPanelPriceGroupBo.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    stackPanelAddressHO.Visibility = System.Windows.Visibility.Visible;
                    stackPanelPriceGroupBo.Visibility = System.Windows.Visibility.Visible;
                }

                if (_cmbServerType.SelectedValue.ToIntOrNull() == (int)ServerType.Salumeria)
                {
                    _cmbDefaultWarehouse.IsEnabled = false;
                    _cmbDefaultPriceGroup.IsEnabled = false;
                }
            };

            // Set after the handler is attached, so the initial selection runs it and the panels
            // start with the right visibility.
            _cmbServerType.SelectedValue = _serverConfigModel.ServerType.ToInt();

            // wrpGeneral is reassigned for each new group box, so the controls that follow go into
            // the supplier-invoice group.
            wrpGeneral = AddWrapPanel(AddGroupBox(scrollContent, _Labels.SuppInvoice), WrapPanelDictionary.h35BorderClass);
            _chkBreakdownBuyCost = AddCheckBox(wrpGeneral, _Labels.BreakdownBuyCosts);
            _chkBreakdownBuyCost.IsChecked = _serverConfigModel.BreakdownBuyCosts;

            wrpGeneral = AddWrapPanel(AddGroupBox(scrollContent, _Labels.CustInvoice), WrapPanelDictionary.h35BorderClass);
            _chkFattElettRefTicketInLine = AddCheckBox(wrpGeneral, _Labels.FattElettRefTicketInLine);
            _chkFattElettRefTicketInLine.IsChecked = _serverConfigModel.FattElettRefTicketInLine;
            _chkAutoGenerationXmlCustomerInvoice = AddCheckBox(wrpGeneral, _Labels.AutoGenXmlCustomerInvoice);
            _chkAutoGenerationXmlCustomerInvoice.IsChecked = _serverConfigModel.AutoGenerationXmlCustomerInvoice;

            // AddTextBoxAndButton returns a tuple. Item1 is the text box and Item2 the browse
            // button, which is wired below to a folder picker.
            var _txtAutoGenerationXmlCustomerInvoiceDirectoryOut_Btn = AddTextBoxAndButton(AddWrapPanel(wrpGeneral, WrapPanelDictionary.BorderClass),
                _Labels.AutoGenXmlCustomerInvoiceDirectoryOut, _Labels.FolderSearch_Img);
            _txtAutoGenerationXmlCustomerInvoiceDirectoryOut = _txtAutoGenerationXmlCustomerInvoiceDirectoryOut_Btn.Item1;
            _btnAutoGenerationXmlCustomerInvoiceDirectoryOut = _txtAutoGenerationXmlCustomerInvoiceDirectoryOut_Btn.Item2;
            _txtAutoGenerationXmlCustomerInvoiceDirectoryOut.Text = _serverConfigModel.AutoGenerationXmlCustomerInvoiceDirectoryOut;
            setDirectory(_txtAutoGenerationXmlCustomerInvoiceDirectoryOut, _btnAutoGenerationXmlCustomerInvoiceDirectoryOut);
            _chkAutoConfirmCustInvoiceFromCashBarrier = AddCheckBox(wrpGeneral, _Labels.AutoConfirmCustInvoiceFromCashBarrier);
            _chkAutoConfirmCustInvoiceFromCashBarrier.IsChecked = _serverConfigModel.AutoConfirmCustInvoiceFromCashBarrier;

            // All six payment combos share the same payment-type list, so the same type can be
            // chosen in several slots.
            _cmbPaymentCash = AddComboBox(wrpGeneral, _Labels.PaymentCash);
            AddSource(_cmbPaymentCash, _paymentTypes, "ID", "PaymentType");
            _cmbPaymentCash.SelectedValue = _serverConfigModel.DefaultPaymentCash;

            _cmbPaymentElectronic = AddComboBox(wrpGeneral, _Labels.PaymentElettronic);
            AddSource(_cmbPaymentElectronic, _paymentTypes, "ID", "PaymentType");
            _cmbPaymentElectronic.SelectedValue = _serverConfigModel.DefaultPaymentElectronic;

            _cmbPaymentFidelity = AddComboBox(wrpGeneral, _Labels.PaymentFidelity);
            AddSource(_cmbPaymentFidelity, _paymentTypes, "ID", "PaymentType");
            _cmbPaymentFidelity.SelectedValue = _serverConfigModel.DefaultPaymentFidelity;

            _cmbPaymentCredits = AddComboBox(wrpGeneral, _Labels.Credits);
            AddSource(_cmbPaymentCredits, _paymentTypes, "ID", "PaymentType");
            _cmbPaymentCredits.SelectedValue = _serverConfigModel.DefaultPaymentCredits;

            _cmbPaymentTicket = AddComboBox(wrpGeneral, _Labels.PaymentTicket);
            AddSource(_cmbPaymentTicket, _paymentTypes, "ID", "PaymentType");
            _cmbPaymentTicket.SelectedValue = _serverConfigModel.DefaultPaymentTicket;

            _cmbPaymentCoupon = AddComboBox(wrpGeneral, _Labels.PaymentCoupon);
            AddSource(_cmbPaymentCoupon, _paymentTypes, "ID", "PaymentType");
            _cmbPaymentCoupon.SelectedValue = _serverConfigModel.DefaultPaymentCoupon;

            wrpGeneral = AddWrapPanel(AddGroupBox(scrollContent, _Labels.CouponManagement), WrapPanelDictionary.h35BorderClass);
            _chkEnabledCoupon = AddCheckBox(wrpGeneral, _Labels.EnabledCoupon);
            _chkEnabledCoupon.IsChecked = _serverConfigModel.EnabledCoupon;

            _dtpCouponEnabledFrom = AddDatePicker(wrpGeneral, _Labels.CouponEnabledFrom);
            _dtpCouponEnabledFrom.SelectedDate = _serverConfigModel.CouponEnabledFrom;

            _dtpCouponEnabledTo = AddDatePicker(wrpGeneral, _Labels.CouponEnabledTo);
            _dtpCouponEnabledTo.SelectedDate = _serverConfigModel.CouponEnabledTo;

            _chkOnlyOneCouponForTicket = AddCheckBox(wrpGeneral, _Labels.OnlyOneCouponForTicket);
            _chkOnlyOneCouponForTicket.IsChecked = _serverConfigModel.OnlyOneCouponForTicket;

            _dblCouponLevel = AddDoubleUpDown(wrpGeneral, _Labels.CouponLevel);
            _dblCouponLevel.Value = _serverConfigModel.CouponLevel;

            _dblCouponValue = AddDoubleUpDown(wrpGeneral, _Labels.CouponValue);
            _dblCouponValue.Value = _serverConfigModel.CouponValue;

            _dtpCouponValidityFrom = AddDatePicker(wrpGeneral, _Labels.CouponValidityFrom);
            _dtpCouponValidityFrom.SelectedDate = _serverConfigModel.CouponValidityFrom;

            _dtpCouponValidityTo = AddDatePicker(wrpGeneral, _Labels.CouponValidityTo);
            _dtpCouponValidityTo.SelectedDate = _serverConfigModel.CouponValidityTo;

            _dblCouponLevelToUse = AddDoubleUpDown(wrpGeneral, _Labels.CouponLevelToUse);
            _dblCouponLevelToUse.Value = _serverConfigModel.CouponLevelToUse;

            _chkCouponAsDiscount = AddCheckBox(wrpGeneral, _Labels.CouponAsDiscount);
            _chkCouponAsDiscount.IsChecked = _serverConfigModel.CouponAsDiscount;

            _txtCouponAdditionalText = AddTextBox(wrpGeneral, _Labels.CouponAdditionalText, TextBoxDictionary.Stretch);
            _txtCouponAdditionalText.Text = _serverConfigModel.CouponAdditionalText;

            _chkCouponPromoIn = AddCheckBox(wrpGeneral, _Labels.CouponPromoIn);
            _chkCouponPromoIn.IsChecked = _serverConfigModel.CouponPromoIn;
            _txtCouponBrandIn = AddTextBox(wrpGeneral, _Labels.CouponBrandIn, TextBoxDictionary.Stretch);
            _txtCouponBrandIn.Text = _serverConfigModel.CouponBrandIn;
            _cmbCouponDepartmentIn = AddCheckComboBox(wrpGeneral, _Labels.CouponDepartmentIn);
            AddSource(_cmbCouponDepartmentIn, _departments, "ID", "Department");
            // Preselects the departments whose ID appears in the model's CouponDepartmentIn list.
            // Matching against the combo's own item source makes the selected objects the ones the
            // combo shows.
            AddSelectedItems(_cmbCouponDepartmentIn, _cmbCouponDepartmentIn.ItemsSource.Cast<DepartmentModel>()
                    .Where(w => _serverConfigModel.CouponDepartmentIn.Contains(w.ID)));
            _chkCouponPromoOut = AddCheckBox(wrpGeneral, _Labels.CouponPromoOut);
            _chkCouponPromoOut.IsChecked = _serverConfigModel.CouponPromoOut;
            _txtCouponBrandOut = AddTextBox(wrpGeneral, _Labels.CouponBrandOut, TextBoxDictionary.Stretch);
            _txtCouponBrandOut.Text = _serverConfigModel.CouponBrandOut;
            _cmbCouponDepartmentOut = AddCheckComboBox(wrpGeneral, _Labels.CouponDepartmentOut);
            AddSource(_cmbCouponDepartmentOut, _departments, "ID", "Department");
            AddSelectedItems(_cmbCouponDepartmentOut, _cmbCouponDepartmentOut.ItemsSource.Cast<DepartmentModel>()
                .Where(w => _serverConfigModel.CouponDepartmentOut.Contains(w.ID)));
        }

        /// <summary>
        /// Builds a tab of four searchable accounting-account combos. Each combo's SelectedValue is
        /// bound to the matching model property, so its value reaches the model without a copy step
        /// in save().
        /// </summary>
        private void drawingAccountingAccount()
        {
            _tabAccountingAccount = AddTabItem(_tab, _Labels.AccountingAccount);
            WrapPanel _tabAccountingAccountScrollView = AddWrapPanel(contenutoScheda(_tabAccountingAccount), WrapPanelDictionary.h35BorderClass);

            // Each provider gets a filter-builder delegate rather than a fixed filter, so the
            // current combo text is read every time the provider asks.
            _cmbSuppliersAccounting = AddVirtualComboBox(_tabAccountingAccountScrollView, _Labels.SuppliersAccount,
                new Client.ObjectProviders.AccountingAccountsProvider(_service, getFilterSuppAcc), 20, "AccountingAccount", "ID", LabelDictionary.WpClass);
            AddBinding(_cmbSuppliersAccounting, "SuppliersAccount", System.Windows.Controls.Primitives.Selector.SelectedValueProperty, _serverConfigModel);

            _cmbCustomersAccounting = AddVirtualComboBox(_tabAccountingAccountScrollView, _Labels.CustomersAccount,
                new Client.ObjectProviders.AccountingAccountsProvider(_service, getFilterCustAcc), 20, "AccountingAccount", "ID", LabelDictionary.WpClass);
            AddBinding(_cmbCustomersAccounting, "CustomersAccount", System.Windows.Controls.Primitives.Selector.SelectedValueProperty, _serverConfigModel);

            _cmbVatsAccounting = AddVirtualComboBox(_tabAccountingAccountScrollView, _Labels.VatsAccount,
                new Client.ObjectProviders.AccountingAccountsProvider(_service, getFilterVatAcc), 20, "AccountingAccount", "ID", LabelDictionary.WpClass);
            AddBinding(_cmbVatsAccounting, "VatsAccount", System.Windows.Controls.Primitives.Selector.SelectedValueProperty, _serverConfigModel);

            _cmbWarehousesAccounting = AddVirtualComboBox(_tabAccountingAccountScrollView, _Labels.WarehousesAccount,
                new Client.ObjectProviders.AccountingAccountsProvider(_service, getFilterWarehouseAcc), 20, "AccountingAccount", "ID", LabelDictionary.WpClass);
            AddBinding(_cmbWarehousesAccounting, "WarehousesAccount", System.Windows.Controls.Primitives.Selector.SelectedValueProperty, _serverConfigModel);
        }

        /// <summary>
        /// Builds the CeDi tab: the sync flag, type, code, price group, supplier and send-order
        /// command. For each import kind (item variations, items, promotions, documents, barcodes,
        /// rifatt) it adds a data-file path and a command path. Every path box gets a file browse
        /// button through setFilePath with the default filter.
        /// </summary>
        private void drawingCeDi()
        {
            _tabCeDi = AddTabItem(_tab, _Labels.CeDi);
            WrapPanel _tabCeDiScrollView = AddWrapPanel(contenutoScheda(_tabCeDi), WrapPanelDictionary.h35BorderClass);

            _chkCeDiSync = AddCheckBox(_tabCeDiScrollView, _Labels.CeDiSync, LabelDictionary.WpClass);
            _chkCeDiSync.IsChecked = _serverConfigModel.CeDiSync;

            _cmbCeDiType = AddComboBox(_tabCeDiScrollView, _Labels.CeDi, LabelDictionary.WpClass);
            AddSourceEnum(_cmbCeDiType, typeof(CeDiType));
            _cmbCeDiType.SelectedValue = _serverConfigModel.CeDiType.ToIntOrNull();

            _txtCeDiCode = AddTextBox(_tabCeDiScrollView, _Labels.CeDiCode, TextBoxDictionary.Normal, LabelDictionary.WpClass);
            _txtCeDiCode.Text = _serverConfigModel.CeDiCode;

            _cmbCeDiPriceGroup = AddComboBox(_tabCeDiScrollView, _Labels.PriceGroup, LabelDictionary.WpClass);
            AddSource(_cmbCeDiPriceGroup, _priceGroups, "ID", "PriceGroup");
            _cmbCeDiPriceGroup.SelectedValue = _serverConfigModel.CeDiPriceGroupId;

            // Virtual combo fed by SuppliersProvider with getFilterSupplier. Its selection is set
            // from the stored supplier ID, and save() writes it back with ToLongOrNull.
            _cmbCeDiSupplier = AddVirtualComboBox(_tabCeDiScrollView, _Labels.Supplier,
                new Client.ObjectProviders.SuppliersProvider(_service, getFilterSupplier), 20, "Society", "ID", LabelDictionary.WpClass);
            _cmbCeDiSupplier.SelectedValue = _serverConfigModel.CeDiSupplierId;

            var _txtSendOreder_Btn = AddTextBoxAndButton(_tabCeDiScrollView, _Labels.SendOrderCommandPath, _Labels.FolderSearch_Img, LabelDictionary.WpClass);
            _txtCeDiSendOrderCommandPath = _txtSendOreder_Btn.Item1;
            _btnCeDiSendOrderCommandPath = _txtSendOreder_Btn.Item2;
            _txtCeDiSendOrderCommandPath.Text = _serverConfigModel.CeDiSendOrderCommandPath;
            setFilePath(_txtCeDiSendOrderCommandPath, _btnCeDiSendOrderCommandPath);

            // Each import kind gets its own bordered wrap panel holding its file path and command
            // path together.
            WrapPanel _wrpItemsVar = AddWrapPanel(_tabCeDiScrollView, WrapPanelDictionary.BorderClass);

            var _txtImportItemVar_Btn = AddTextBoxAndButton(_wrpItemsVar, _Labels.ImportItemsVar, _Labels.FolderSearch_Img, LabelDictionary.WpClass);
            _txtCeDiImportItemVarFilePath = _txtImportItemVar_Btn.Item1;
            _btnCeDiImportItemVarFilePath = _txtImportItemVar_Btn.Item2;
            _txtCeDiImportItemVarFilePath.Text = _serverConfigModel.CeDiImportItemsVarFilePath;
            setFilePath(_txtCeDiImportItemVarFilePath, _btnCeDiImportItemVarFilePath);

            var _txtImportItemVarCommand_Btn = AddTextBoxAndButton(_wrpItemsVar, _Labels.ImportItemsVarCommand, _Labels.FolderSearch_Img, LabelDictionary.WpClass);
            _txtCeDiImportItemVarFileCommandPath = _txtImportItemVarCommand_Btn.Item1;
            _btnCeDiImportItemVarFileCommandPath = _txtImportItemVarCommand_Btn.Item2;
            _txtCeDiImportItemVarFileCommandPath.Text = _serverConfigModel.CeDiImportItemsVarFileCommandPath;
            setFilePath(_txtCeDiImportItemVarFileCommandPath, _btnCeDiImportItemVarFileCommandPath);

            WrapPanel _wrpItems = AddWrapPanel(_tabCeDiScrollView, WrapPanelDictionary.BorderClass);

            var _txtImportItemFile_Btn = AddTextBoxAndButton(_wrpItems, _Labels.ImportItems, _Labels.FolderSearch_Img, LabelDictionary.WpClass);
            _txtCeDiImportItemsFilePath = _txtImportItemFile_Btn.Item1;
            _btnCeDiImportItemsFilePath = _txtImportItemFile_Btn.Item2;
            _txtCeDiImportItemsFilePath.Text = _serverConfigModel.CeDiImportItemsFilePath;
            setFilePath(_txtCeDiImportItemsFilePath, _btnCeDiImportItemsFilePath);

            var _txtImportItemFileCommand_Btn = AddTextBoxAndButton(_wrpItems, _Labels.ImportItemsCommand, _Labels.FolderSearch_Img, LabelDictionary.WpClass);
            _txtCeDiImportItemsFileCommandPath = _txtImportItemFileCommand_Btn.Item1;
            _btnCeDiImportItemsFileCommandPath = _txtImportItemFileCommand_Btn.Item2;
            _txtCeDiImportItemsFileCommandPath.Text = _serverConfigModel.CeDiImportItemsFileCommandPath;
            setFilePath(_txtCeDiImportItemsFileCommandPath, _btnCeDiImportItemsFileCommandPath);

            WrapPanel _wrpPromo = AddWrapPanel(_tabCeDiScrollView, WrapPanelDictionary.BorderClass);

            var _txtImportPromo_Btn = AddTextBoxAndButton(_wrpPromo, _Labels.ImportPromo, _Labels.FolderSearch_Img, LabelDictionary.WpClass);
            _txtCeDiImportPromoFilePath = _txtImportPromo_Btn.Item1;
            _btnCeDiImportPromoFilePath = _txtImportPromo_Btn.Item2;
            _txtCeDiImportPromoFilePath.Text = _serverConfigModel.CeDiImportPromoFilePath;
            setFilePath(_txtCeDiImportPromoFilePath, _btnCeDiImportPromoFilePath);

            var _txtImportPromoCommand_Btn = AddTextBoxAndButton(_wrpPromo, _Labels.ImportPromoCommand, _Labels.FolderSearch_Img, LabelDictionary.WpClass);
            _txtCeDiImportPromoFileCommandPath = _txtImportPromoCommand_Btn.Item1;
            _btnCeDiImportPromoFileCommandPath = _txtImportPromoCommand_Btn.Item2;
            _txtCeDiImportPromoFileCommandPath.Text = _serverConfigModel.CeDiImportPromoFileCommandPath;
            setFilePath(_txtCeDiImportPromoFileCommandPath, _btnCeDiImportPromoFileCommandPath);

            WrapPanel _wrpDoc = AddWrapPanel(_tabCeDiScrollView, WrapPanelDictionary.BorderClass);

            var _txtImportDocument_Btn = AddTextBoxAndButton(_wrpDoc, _Labels.ImportDocuments, _Labels.FolderSearch_Img, LabelDictionary.WpClass);
            _txtCeDiImportDocumentsFilePath = _txtImportDocument_Btn.Item1;
            _btnCeDiImportDocumentsFilePath = _txtImportDocument_Btn.Item2;
            _txtCeDiImportDocumentsFilePath.Text = _serverConfigModel.CeDiImportDocumentsFilePath;
            setFilePath(_txtCeDiImportDocumentsFilePath, _btnCeDiImportDocumentsFilePath);

            var _txtImportDocumentCommand_Btn = AddTextBoxAndButton(_wrpDoc, _Labels.ImportDocumentsCommand, _Labels.FolderSearch_Img, LabelDictionary.WpClass);
            _txtCeDiImportDocumentsFileCommandPath = _txtImportDocumentCommand_Btn.Item1;
            _btnCeDiImportDocumentsFileCommandPath = _txtImportDocumentCommand_Btn.Item2;
            _txtCeDiImportDocumentsFileCommandPath.Text = _serverConfigModel.CeDiImportDocumentsFileCommandPath;
            setFilePath(_txtCeDiImportDocumentsFileCommandPath, _btnCeDiImportDocumentsFileCommandPath);

            WrapPanel _wrpBarcode = AddWrapPanel(_tabCeDiScrollView, WrapPanelDictionary.BorderClass);

            var _txtImportBarcode_Btn = AddTextBoxAndButton(_wrpBarcode, _Labels.ImportBarcode, _Labels.FolderSearch_Img, LabelDictionary.WpClass);
            _txtCeDiImportBarcodeFilePath = _txtImportBarcode_Btn.Item1;
            _btnCeDiImportBarcodeFilePath = _txtImportBarcode_Btn.Item2;
            _txtCeDiImportBarcodeFilePath.Text = _serverConfigModel.CeDiImportBarcodeFilePath;
            setFilePath(_txtCeDiImportBarcodeFilePath, _btnCeDiImportBarcodeFilePath);

            var _txtImportBarcodeCommand_Btn = AddTextBoxAndButton(_wrpBarcode, _Labels.ImportBarcodeCommand, _Labels.FolderSearch_Img, LabelDictionary.WpClass);
            _txtCeDiImportBarcodeFileCommandPath = _txtImportBarcodeCommand_Btn.Item1;
            _btnCeDiImportBarcodeFileCommandPath = _txtImportBarcodeCommand_Btn.Item2;
            _txtCeDiImportBarcodeFileCommandPath.Text = _serverConfigModel.CeDiImportBarcodeFileCommandPath;
            setFilePath(_txtCeDiImportBarcodeFileCommandPath, _btnCeDiImportBarcodeFileCommandPath);

            WrapPanel _wrpRifatt = AddWrapPanel(_tabCeDiScrollView, WrapPanelDictionary.BorderClass);

            var _txtImportRifatt_Btn = AddTextBoxAndButton(_wrpRifatt, _Labels.ImportRifatt, _Labels.FolderSearch_Img, LabelDictionary.WpClass);
            _txtCeDiRifattFilePath = _txtImportRifatt_Btn.Item1;
            _btnCeDiRifattFilePath = _txtImportRifatt_Btn.Item2;
            _txtCeDiRifattFilePath.Text = _serverConfigModel.CeDiImportRifattFilePath;
            setFilePath(_txtCeDiRifattFilePath, _btnCeDiRifattFilePath);

            var _txtImportRifattCommand_Btn = AddTextBoxAndButton(_wrpRifatt, _Labels.ImportRifatt, _Labels.FolderSearch_Img, LabelDictionary.WpClass);
            _txtCeDiRifattFileCommandPath = _txtImportRifattCommand_Btn.Item1;
            _btnCeDiRifattFileCommandPath = _txtImportRifattCommand_Btn.Item2;
            _txtCeDiRifattFileCommandPath.Text = _serverConfigModel.CeDiImportRifattFileCommandPath;
            setFilePath(_txtCeDiRifattFileCommandPath, _btnCeDiRifattFileCommandPath);

            // These flags are saved independently of the paths. validate() checks only the price
            // group and supplier, and only when sync is on.
            _chkCeDiAutoImport = AddCheckBox(_tabCeDiScrollView, _Labels.CeDiAutoImport, LabelDictionary.WpClass);
            _chkCeDiAutoImport.IsChecked = _serverConfigModel.CeDiAutoImport;

            _chkAutoGenerationImportDocument = AddCheckBox(_tabCeDiScrollView, _Labels.CeDiAutoGenerationDocument, LabelDictionary.WpClass);
            _chkAutoGenerationImportDocument.IsChecked = _serverConfigModel.AutoGenerationImportDocument;

            _chkCeDiImportExternalBarcode = AddCheckBox(_tabCeDiScrollView, _Labels.CeDiImportExternalBarcode, LabelDictionary.WpClass);
            _chkCeDiImportExternalBarcode.IsChecked = _serverConfigModel.CeDiImportExternalBarcode;

            _chkCeDiImportPlu = AddCheckBox(_tabCeDiScrollView, _Labels.CeDiImportPlu, LabelDictionary.WpClass);
            _chkCeDiImportPlu.IsChecked = _serverConfigModel.CeDiImportPlu;
        }

        /// <summary>
        /// Builds the communications tab in four groups: sales import and export, variation
        /// sending, electronic pricing, and fidelity. Credentials go into password boxes rather
        /// than text boxes.
        /// </summary>
        private void drawingCommunicationsSetting()
        {
            _tabSellSetting = AddTabItem(_tab, _Labels.CommunicationSetting);
            WrapPanel scrollContent = contenutoScheda(_tabSellSetting);
            WrapPanel wrpComm = AddWrapPanel(AddGroupBox(scrollContent, _Labels.SellSetting), WrapPanelDictionary.h35BorderClass);
            _chkSellImport = AddCheckBox(wrpComm, _Labels.SellImport);
            _chkSellImport.IsChecked = _serverConfigModel.SellImport;

            _cmbSellImportType = AddComboBox(wrpComm, _Labels.SellImportType);
            AddSourceEnum(_cmbSellImportType, typeof(SellImportType));
            // Cast to int because enum combos hold the integer value as SelectedValue.
            _cmbSellImportType.SelectedValue = ((int)_serverConfigModel.SellImportType);

            _txtSellImportPath = AddTextBox(wrpComm, _Labels.SellImportPath);
            _txtSellImportPath.Text = _serverConfigModel.SellImportPath;

            var _txtSellDailyClosing_Btn = AddTextBoxAndButton(wrpComm, _Labels.DailyClosingPath, _Labels.FolderSearch_Img);
            _txtSellDailyClosing = _txtSellDailyClosing_Btn.Item1;
            _btnSellDailyClosing = _txtSellDailyClosing_Btn.Item2;
            _txtSellDailyClosing.Text = _serverConfigModel.DailyClosingPath;
            // The daily-closing path uses a bat/cmd filter instead of the default txt/xls one.
            setFilePath(_txtSellDailyClosing, _btnSellDailyClosing, "bat files (*.bat)|*.bat|cmd files (*.cmd)|*.cmd|All files (*.*)|*.*");

            _chkAutoConfirmed = AddCheckBox(wrpComm, _Labels.SellAutoConfirmed);
            _chkAutoConfirmed.IsChecked = _serverConfigModel.SellImportAutoConfirm;

            _chkAutoCloseSellDocument = AddCheckBox(wrpComm, _Labels.AutoCloseSellDocument);
            _chkAutoCloseSellDocument.IsChecked = _serverConfigModel.AutoCloseSellDocument;

            _chkSellToFile = AddCheckBox(wrpComm, _Labels.SellToFile);
            _chkSellToFile.IsChecked = _serverConfigModel.SellToFile;

            var _txtSellFileDirectory_Btn = AddTextBoxAndButton(wrpComm, _Labels.SellFileDirectory, _Labels.FolderSearch_Img);
            _txtSellFileDirectory = _txtSellFileDirectory_Btn.Item1;
            _btnSellFileDirectory = _txtSellFileDirectory_Btn.Item2;
            _txtSellFileDirectory.Text = _serverConfigModel.SellFileDirectory;
            setDirectory(_txtSellFileDirectory, _btnSellFileDirectory);

            // wrpComm is reassigned for each group, so the controls below go into the variation
            // group.
            wrpComm = AddWrapPanel(AddGroupBox(scrollContent, _Labels.VariationSetting), WrapPanelDictionary.h35BorderClass);
            _cmbSellPriceGroup = AddComboBox(wrpComm, _Labels.PriceGroup);
            AddSource(_cmbSellPriceGroup, _priceGroups, "ID", "PriceGroup");
            _cmbSellPriceGroup.SelectedValue = _serverConfigModel.SellPriceGroup;

            _txtSendVariationCashPath = AddTextBox(wrpComm, _Labels.SendVariationCashPath);
            _txtSendVariationCashPath.Text = _serverConfigModel.SendVariationCashPath;

            _txtSendVariationBalancePath = AddTextBox(wrpComm, _Labels.SendVariationBalancePath);
            _txtSendVariationBalancePath.Text = _serverConfigModel.SendVariationBalancePath;

            _txtSendVariationRemoteCash = AddTextBox(wrpComm, _Labels.SendVariationRemoteCash);
            _txtSendVariationRemoteCash.Text = _serverConfigModel.SendVariationRemoteCash;

            wrpComm = AddWrapPanel(AddGroupBox(scrollContent, _Labels.ElectronicPriceSetting), WrapPanelDictionary.h35BorderClass);
            _chkElectronicPriceEnabled = AddCheckBox(wrpComm, _Labels.ElectronicPriceEnabled);
            _chkElectronicPriceEnabled.IsChecked = _serverConfigModel.ElectronicPriceEnabled;
            _cmbElectronicPriceType = AddComboBox(wrpComm, _Labels.ElectronicPriceType);
            AddSourceEnum(_cmbElectronicPriceType, typeof(ElectronicPriceType));
            _cmbElectronicPriceType.SelectedValue = _serverConfigModel.ElectronicPriceType.ToInt();
            _txtElectronicPriceAddress = AddTextBox(wrpComm, _Labels.ElectronicPriceAddress);
            _txtElectronicPriceAddress.Text = _serverConfigModel.ElectronicPriceAddress;
            _txtElectronicPriceUsername = AddTextBox(wrpComm, _Labels.ElectronicPriceUsername);
            _txtElectronicPriceUsername.Text = _serverConfigModel.ElectronicPriceUsername;
            _pswElectronicPricePassword = AddPasswordBox(wrpComm, _Labels.ElectronicPricePassword);
            _pswElectronicPricePassword.Password = _serverConfigModel.ElectronicPricePassword;

            wrpComm = AddWrapPanel(AddGroupBox(scrollContent, _Labels.Fidelity), WrapPanelDictionary.h35BorderClass);
            _chkFidelityEnabled = AddCheckBox(wrpComm, _Labels.FidelityEnabled);
            _chkFidelityEnabled.IsChecked = _serverConfigModel.FidelityEnabled;
            _cmbFidelityEngine = AddComboBox(wrpComm, _Labels.FidelityEngine);
            AddSourceEnum(_cmbFidelityEngine, typeof(FidelityEngine));
            _cmbFidelityEngine.SelectedValue = _serverConfigModel.FidelityEngine.ToInt();
            _txtFidelityEndpoin = AddTextBox(wrpComm, _Labels.FidelityEndpoint);
            _txtFidelityEndpoin.Text = _serverConfigModel.FidelityEndpoint;
            _txtFidelitySocietyCode = AddTextBox(wrpComm, _Labels.FidelitySocietyCode);
            _txtFidelitySocietyCode.Text = _serverConfigModel.FidelitySocietyCode;
            _txtFidelityUsername = AddTextBox(wrpComm, _Labels.FidelityUser);
            _txtFidelityUsername.Text = _serverConfigModel.FidelityUsername;
            _pswFidelityPassword = AddPasswordBox(wrpComm, _Labels.FidelityPassword);
            _pswFidelityPassword.Password = _serverConfigModel.FidelityPassword;
        }

        /// <summary>
        /// Builds the society tab with identity, location and SDI settings. The text boxes are
        /// filled from the model and the country combo from the nations list, while the fiscal
        /// regime combo is bound to the model instead of being copied.
        /// </summary>
        private void drawingSocietySetting()
        {
            _tabSocietySetting = AddTabItem(_tab, _Labels.SocietySetting);
            WrapPanel scrollContent = contenutoScheda(_tabSocietySetting);
            WrapPanel wrpSociety = AddWrapPanel(AddGroupBox(scrollContent, _Labels.General), WrapPanelDictionary.h35BorderClass);
            _txtSocietyName = AddTextBox(wrpSociety, _Labels.Society, TextBoxDictionary.Normal, LabelDictionary.WpClass);
            _txtSocietyName.Text = _serverConfigModel.SocietyName;
            _txtSocietyVatCode = AddTextBox(wrpSociety, _Labels.VatCode, TextBoxDictionary.Normal, LabelDictionary.WpClass);
            _txtSocietyVatCode.Text = _serverConfigModel.SocietyVatCode;
            _txtSocietyEmail = AddTextBox(wrpSociety, _Labels.Email, TextBoxDictionary.Normal, LabelDictionary.WpClass);
            _txtSocietyEmail.Text = _serverConfigModel.SocietyEmail;
            _txtSocietyFax = AddTextBox(wrpSociety, _Labels.Fax, TextBoxDictionary.Normal, LabelDictionary.WpClass);
            _txtSocietyFax.Text = _serverConfigModel.SocietyFax;
            _txtSocietyTel = AddTextBox(wrpSociety, _Labels.Tel, TextBoxDictionary.Normal, LabelDictionary.WpClass);
            _txtSocietyTel.Text = _serverConfigModel.SocietyTel;
            _txtSocietyIBAN = AddTextBox(wrpSociety, _Labels.IBAN, TextBoxDictionary.Normal, LabelDictionary.WpClass);
            _txtSocietyIBAN.Text = _serverConfigModel.SocietyIBAN;

            wrpSociety = AddWrapPanel(AddGroupBox(scrollContent, _Labels.Location), WrapPanelDictionary.h35BorderClass);

            _cmbSocietyCountry = AddComboBox(wrpSociety, _Labels.Country, LabelDictionary.WpClass);
            _cmbSocietyCountry.IsReadOnly = true;
            // Nations use their code as the value and the translated name as the display text.
            AddSource(_cmbSocietyCountry, _nations, "Nation", "NationTranslate");
            // An empty stored country falls back to IT, which save() then writes back as the
            // model's country.
            if (!StringExtender.IsNullOrEmpties(_serverConfigModel.SocietyCountry))
            {
                _cmbSocietyCountry.SelectedValue = _serverConfigModel.SocietyCountry;
            }
            else
            {
                _cmbSocietyCountry.SelectedValue = "IT";
            }
            _txtSocietyProvince = AddTextBox(wrpSociety, _Labels.Province, TextBoxDictionary.Normal, LabelDictionary.WpClass);
            _txtSocietyProvince.Text = _serverConfigModel.SocietyProvince;
            _txtSocietyCity = AddTextBox(wrpSociety, _Labels.City, TextBoxDictionary.Normal, LabelDictionary.WpClass);
            _txtSocietyCity.Text = _serverConfigModel.SocietyCity;
            _txtSocietyAddress = AddTextBox(wrpSociety, _Labels.Address, TextBoxDictionary.Normal, LabelDictionary.WpClass);
            _txtSocietyAddress.Text = _serverConfigModel.SocietyAddress;
            _txtSocietyAddressNo = AddTextBox(wrpSociety, _Labels.AddressNo, TextBoxDictionary.Normal, LabelDictionary.WpClass);
            _txtSocietyAddressNo.Text = _serverConfigModel.SocietyAddressNo;
            _txtSocietyPostalCode = AddTextBox(wrpSociety, _Labels.PostalCode, TextBoxDictionary.Normal, LabelDictionary.WpClass);
            _txtSocietyPostalCode.Text = _serverConfigModel.SocietyPostalCode;

            wrpSociety = AddWrapPanel(AddGroupBox(scrollContent, _Labels.Sdi), WrapPanelDictionary.h35BorderClass);
            _txtSocietySdiCodeTrasmission = AddTextBox(wrpSociety, _Labels.SdiCode, TextBoxDictionary.Normal, LabelDictionary.WpClass);
            // A null stored transmission code shows the literal FPR12. An empty string is kept as
            // it is, because ?? replaces only null.
            _txtSocietySdiCodeTrasmission.Text = _serverConfigModel.SocietySdiCodeTrasmission ?? "FPR12";
            _txtSocietySdiTrasmissionFormat = AddTextBox(wrpSociety, _Labels.SdiTrasmFormat, TextBoxDictionary.Normal, LabelDictionary.WpClass);
            _txtSocietySdiTrasmissionFormat.Text = _serverConfigModel.SocietySdiTrasmissionFormat;

            _cmbSocietySdiFiscalFormat = AddComboBox(wrpSociety, _Labels.SdiFiscalFormat, LabelDictionary.WpClass);
            AddSourceEnum(_cmbSocietySdiFiscalFormat, typeof(RegimeFiscale));
            // Bound, not copied, so save() has no line for the fiscal format. The binding writes
            // the selected regime into _SocietySdiFiscalFormatInt on the model.
            AddBinding(_cmbSocietySdiFiscalFormat, "_SocietySdiFiscalFormatInt", System.Windows.Controls.Primitives.Selector.SelectedValueProperty, _serverConfigModel);
        }

        /// <summary>
        /// Attaches a Click handler that opens a file picker with the given filter and index, then
        /// puts the chosen path in the text box. An empty or null result leaves the existing text
        /// untouched.
        /// </summary>
        private void setFilePath(TextBox textBox, Button button, string filter = "txt files (*.txt)|*.txt| xls files (*.xls)|*.xls| All files (*.*)|*.*", int filterIndex = 1)
        {
            button.Click += (sende, e) =>
            {
                string result = FileHelper.GetFileName(filter, filterIndex);
                if (!StringExtender.IsNullOrEmpties(result))
                {
                    textBox.Text = result;
                }
            };
        }

        /// <summary>
        /// Same pattern as setFilePath, but with a folder picker. An empty or null result leaves
        /// the text as it was.
        /// </summary>
        private void setDirectory(TextBox textBox, Button button)
        {
            button.Click += (sende, e) =>
            {
                string result = FileHelper.GetDirectoryName();
                if (!StringExtender.IsNullOrEmpties(result))
                {
                    textBox.Text = result;

                }
            };
        }

        /// <summary>
        /// Filter for the suppliers-account combo: main accounts only, matched by the text typed in
        /// the combo. Unlike the other three account builders, it never adds the stored ID.
        /// </summary>
        private AccountingAccountFilter getFilterSuppAcc()
        {
            var filter = new AccountingAccountFilter()
            {
                MainAccountOnly = true
            };
            // If the provider asks before the field is assigned, as can happen while
            // AddVirtualComboBox is still running, the filter carries no text.
            if (_cmbSuppliersAccounting != null)
            {
                filter.AccountingAccount = _cmbSuppliersAccounting.Text;
            }
            return filter;
        }

        /// <summary>
        /// Same as the suppliers builder, but while isStartup is true it also limits the search to
        /// the stored customers-account ID.
        /// </summary>
        private AccountingAccountFilter getFilterCustAcc()
        {
            var filter = new AccountingAccountFilter()
            {
                MainAccountOnly = true
            };
            if (_cmbCustomersAccounting != null)
            {
                filter.AccountingAccount = _cmbCustomersAccounting.Text;
            }
            if (isStartup)
            {
                filter.ID = _serverConfigModel.CustomersAccount;
            }
            return filter;
        }

        /// <summary>
        /// Builds the VAT-account filter from the typed text, plus the stored VatsAccount ID while
        /// isStartup is true.
        /// </summary>
        private AccountingAccountFilter getFilterVatAcc()
        {
            var filter = new AccountingAccountFilter()
            {
                MainAccountOnly = true
            };
            if (_cmbVatsAccounting != null)
            {
                filter.AccountingAccount = _cmbVatsAccounting.Text;
            }
            if (isStartup)
            {
                filter.ID = _serverConfigModel.VatsAccount;
            }
            return filter;
        }

        /// <summary>
        /// Builds the warehouse-account filter from the typed text, plus the stored
        /// WarehousesAccount ID while isStartup is true.
        /// </summary>
        private AccountingAccountFilter getFilterWarehouseAcc()
        {
            var filter = new AccountingAccountFilter()
            {
                MainAccountOnly = true
            };
            if (_cmbWarehousesAccounting != null)
            {
                filter.AccountingAccount = _cmbWarehousesAccounting.Text;
            }
            if (isStartup)
            {
                filter.ID = _serverConfigModel.WarehousesAccount;
            }
            return filter;
        }

        /// <summary>
        /// Builds a price-group filter from the CeDi price-group combo text and, while isStartup is
        /// true, the stored CeDi price-group ID.
        /// </summary>
        private PriceGroupsFilter getFilterPriceGroup()
        {
            var filter = new PriceGroupsFilter();

            if (_cmbCeDiPriceGroup != null)
            {
                filter.PriceGroup = _cmbCeDiPriceGroup.Text;
            }

            if (isStartup)
            {
                filter.ID = _serverConfigModel.CeDiPriceGroupId;
            }

            return filter;
        }

        /// <summary>
        /// Filter for the CeDi supplier combo's provider. It matches on the typed society text and,
        /// while isStartup is true, on the stored supplier ID.
        /// </summary>
        private SuppliersFilter getFilterSupplier()
        {
            var filter = new SuppliersFilter();

            if (_cmbCeDiSupplier != null)
            {
                filter.Society = _cmbCeDiSupplier.Text;
            }

            if (isStartup)
            {
                filter.ID = _serverConfigModel.CeDiSupplierId;
            }

            return filter;
        }

        /// <summary>
        /// Returns true only when validation passes, the server accepts the config, and the alert
        /// save succeeds or is skipped. Each failure shows its own popup and returns false, and any
        /// exception is logged and reported as a save error.
        /// </summary>
        private bool save()
        {
            try
            {
                if (validate())
                {
                    _serverConfigModel.CeDiSync = _chkCeDiSync.IsChecked.GetValueOrDefault();
                    // The self-order controls exist only with the restaurant licence; without them
                    // the model keeps its loaded values. An empty box is saved as 0.
                    if (_intSelfOrderMaxDishesGlobal != null)
                    {
                        _serverConfigModel.SelfOrderMaxDishesGlobal = _intSelfOrderMaxDishesGlobal.Value ?? 0;
                        _serverConfigModel.SelfOrderIntervalMinutesGlobal = _intSelfOrderIntervalMinutesGlobal.Value ?? 0;
                        _serverConfigModel.SelfOrderMaxPerItemPerCoverGlobal = _intSelfOrderMaxPerItemPerCoverGlobal.Value ?? 0;
                    }
                    _serverConfigModel.CeDiAutoImport = _chkCeDiAutoImport.IsChecked.GetValueOrDefault();
                    // Enum combos are converted through int to the enum. When that yields null,
                    // the code falls back to a fixed member: None for CeDi and electronic price
                    // type, Exit for sell import, Salumeria for server type, and the enum default
                    // for the fidelity engine.
                    _serverConfigModel.CeDiType = _cmbCeDiType.SelectedValue.ToIntOrNull().ToEnumOrNull<CeDiType>() ?? CeDiType.None;
                    _serverConfigModel.CeDiCode = _txtCeDiCode.Text;
                    // The CeDi price group is saved as a nullable int, while the other ID combos
                    // use ToLongOrNull.
                    _serverConfigModel.CeDiPriceGroupId = _cmbCeDiPriceGroup.SelectedValue.ToIntOrNull();
                    _serverConfigModel.CeDiSupplierId = _cmbCeDiSupplier.SelectedValue.ToLongOrNull();
                    _serverConfigModel.CeDiSendOrderCommandPath = _txtCeDiSendOrderCommandPath.Text;
                    _serverConfigModel.CeDiImportItemsVarFilePath = _txtCeDiImportItemVarFilePath.Text;
                    _serverConfigModel.CeDiImportItemsVarFileCommandPath = _txtCeDiImportItemVarFileCommandPath.Text;
                    _serverConfigModel.CeDiImportItemsFilePath = _txtCeDiImportItemsFilePath.Text;
                    _serverConfigModel.CeDiImportItemsFileCommandPath = _txtCeDiImportItemsFileCommandPath.Text;
                    _serverConfigModel.CeDiImportPromoFilePath = _txtCeDiImportPromoFilePath.Text;
                    _serverConfigModel.CeDiImportPromoFileCommandPath = _txtCeDiImportPromoFileCommandPath.Text;
                    _serverConfigModel.CeDiImportDocumentsFilePath = _txtCeDiImportDocumentsFilePath.Text;
                    _serverConfigModel.CeDiImportDocumentsFileCommandPath = _txtCeDiImportDocumentsFileCommandPath.Text;
                    _serverConfigModel.CeDiImportBarcodeFilePath = _txtCeDiImportBarcodeFilePath.Text;
                    _serverConfigModel.CeDiImportBarcodeFileCommandPath = _txtCeDiImportBarcodeFileCommandPath.Text;
                    _serverConfigModel.CeDiImportRifattFilePath = _txtCeDiRifattFilePath.Text;
                    _serverConfigModel.CeDiImportRifattFileCommandPath = _txtCeDiRifattFileCommandPath.Text;
                    _serverConfigModel.AutoGenerationImportDocument = _chkAutoGenerationImportDocument.IsChecked.GetValueOrDefault();
                    _serverConfigModel.CeDiImportExternalBarcode = _chkCeDiImportExternalBarcode.IsChecked.GetValueOrDefault();
                    _serverConfigModel.CeDiImportPlu = _chkCeDiImportPlu.IsChecked.GetValueOrDefault();

                    _serverConfigModel.SellImport = _chkSellImport.IsChecked.GetValueOrDefault();
                    _serverConfigModel.SellImportType = _cmbSellImportType.SelectedValue.ToIntOrNull().ToEnumOrNull<SellImportType>() ?? SellImportType.Exit;
                    _serverConfigModel.SellImportPath = _txtSellImportPath.Text;
                    _serverConfigModel.DailyClosingPath = _txtSellDailyClosing.Text;
                    _serverConfigModel.SellImportAutoConfirm = _chkAutoConfirmed.IsChecked.GetValueOrDefault();
                    _serverConfigModel.SellPriceGroup = _cmbSellPriceGroup.SelectedValue.ToLongOrNull();
                    _serverConfigModel.SellToFile = _chkSellToFile.IsChecked.GetValueOrDefault();
                    _serverConfigModel.SellFileDirectory = _txtSellFileDirectory.Text;
                    _serverConfigModel.AutoCloseSellDocument = _chkAutoCloseSellDocument.IsChecked.GetValueOrDefault();
                    _serverConfigModel.SendVariationCashPath = _txtSendVariationCashPath.Text;
                    _serverConfigModel.SendVariationBalancePath = _txtSendVariationBalancePath.Text;
                    _serverConfigModel.SendVariationRemoteCash = _txtSendVariationRemoteCash.Text;

                    _serverConfigModel.SocietyName = _txtSocietyName.Text;
                    _serverConfigModel.SocietyVatCode = _txtSocietyVatCode.Text;
                    _serverConfigModel.SocietyEmail = _txtSocietyEmail.Text;
                    _serverConfigModel.SocietyFax = _txtSocietyFax.Text;
                    _serverConfigModel.SocietyTel = _txtSocietyTel.Text;
                    // The country is saved as the selected nation code string, or null if nothing
                    // is selected.
                    _serverConfigModel.SocietyCountry = _cmbSocietyCountry.SelectedValue?.ToString();
                    _serverConfigModel.SocietyProvince = _txtSocietyProvince.Text;
                    _serverConfigModel.SocietyCity = _txtSocietyCity.Text;
                    _serverConfigModel.SocietyAddress = _txtSocietyAddress.Text;
                    _serverConfigModel.SocietyAddressNo = _txtSocietyAddressNo.Text;
                    _serverConfigModel.SocietyPostalCode = _txtSocietyPostalCode.Text;
                    _serverConfigModel.SocietySdiCodeTrasmission = _txtSocietySdiCodeTrasmission.Text;
                    _serverConfigModel.SocietySdiTrasmissionFormat = _txtSocietySdiTrasmissionFormat.Text;
                    _serverConfigModel.SocietyIBAN = _txtSocietyIBAN.Text;

                    // The default warehouse and price group are saved even when the Salumeria
                    // server type has disabled those combos, keeping whatever they showed.
                    _serverConfigModel.DefaultWarehouse = _cmbDefaultWarehouse.SelectedValue.ToLongOrNull();
                    _serverConfigModel.DefaultPriceGroup = _cmbDefaultPriceGroup.SelectedValue.ToLongOrNull();
                    _serverConfigModel.ValueForPoints = _dblValueForPoint.Value;
                    _serverConfigModel.FattElettRefTicketInLine = _chkFattElettRefTicketInLine.IsChecked.GetValueOrDefault();
                    _serverConfigModel.AutoGenerationXmlCustomerInvoice = _chkAutoGenerationXmlCustomerInvoice.IsChecked.GetValueOrDefault();
                    _serverConfigModel.AutoGenerationXmlCustomerInvoiceDirectoryOut = _txtAutoGenerationXmlCustomerInvoiceDirectoryOut.Text;
                    _serverConfigModel.BreakdownBuyCosts = _chkBreakdownBuyCost.IsChecked.GetValueOrDefault();
                    _serverConfigModel.ServerType = _cmbServerType.SelectedValue.ToIntOrNull().ToEnumOrNull<ServerType>() ?? ServerType.Salumeria;

                    _serverConfigModel.ElectronicPriceEnabled = _chkElectronicPriceEnabled.IsChecked.GetValueOrDefault();
                    _serverConfigModel.ElectronicPriceType = _cmbElectronicPriceType.SelectedValue.ToIntOrNull().ToEnumOrNull<ElectronicPriceType>() ?? ElectronicPriceType.None;
                    _serverConfigModel.ElectronicPriceUsername = _txtElectronicPriceUsername.Text;
                    _serverConfigModel.ElectronicPriceAddress = _txtElectronicPriceAddress.Text;
                    _serverConfigModel.ElectronicPricePassword = _pswElectronicPricePassword.Password;

                    // The head-office address is saved even when its box is disabled or collapsed,
                    // so in that case it keeps its loaded value.
                    _serverConfigModel.AddressHO = _txtAddressHO.Text;

                    _serverConfigModel.FidelityEnabled = _chkFidelityEnabled.IsChecked.GetValueOrDefault();
                    _serverConfigModel.FidelityEngine = _cmbFidelityEngine.SelectedValue.ToIntOrNull().ToEnumOrNull<FidelityEngine>() ?? default(FidelityEngine);
                    _serverConfigModel.FidelityEndpoint = _txtFidelityEndpoin.Text;
                    _serverConfigModel.FidelityEndpoint = _txtFidelityEndpoin.Text;
                    _serverConfigModel.FidelitySocietyCode = _txtFidelitySocietyCode.Text;
                    _serverConfigModel.FidelityUsername = _txtFidelityUsername.Text;
                    _serverConfigModel.FidelityPassword = _pswFidelityPassword.Password;

                    _serverConfigModel.DefaultPaymentCash = _cmbPaymentCash.SelectedValue.ToLongOrNull();
                    _serverConfigModel.DefaultPaymentElectronic = _cmbPaymentElectronic.SelectedValue.ToLongOrNull();
                    _serverConfigModel.DefaultPaymentFidelity = _cmbPaymentFidelity.SelectedValue.ToLongOrNull();
                    _serverConfigModel.DefaultPaymentCredits = _cmbPaymentCredits.SelectedValue.ToLongOrNull();
                    _serverConfigModel.DefaultPaymentTicket = _cmbPaymentTicket.SelectedValue.ToLongOrNull();
                    _serverConfigModel.DefaultPaymentCoupon = _cmbPaymentCoupon.SelectedValue.ToLongOrNull();
                    _serverConfigModel.AutoConfirmCustInvoiceFromCashBarrier = _chkAutoConfirmCustInvoiceFromCashBarrier.IsChecked.GetValueOrDefault();

                    _serverConfigModel.EnabledCoupon = _chkEnabledCoupon.IsChecked.GetValueOrDefault();
                    _serverConfigModel.OnlyOneCouponForTicket = _chkOnlyOneCouponForTicket.IsChecked.GetValueOrDefault();
                    // Coupon amounts are nullable and saved as shown, so an empty box stores null.
                    _serverConfigModel.CouponLevel = _dblCouponLevel.Value;
                    _serverConfigModel.CouponLevelToUse = _dblCouponLevelToUse.Value;
                    _serverConfigModel.CouponValue = _dblCouponValue.Value;
                    // Only the date part of each picker is kept; a selection carrying a time of
                    // 10:30 is stored at midnight of the same day.
                    _serverConfigModel.CouponValidityFrom = _dtpCouponValidityFrom.SelectedDate?.Date;
                    _serverConfigModel.CouponValidityTo = _dtpCouponValidityTo.SelectedDate?.Date;
                    _serverConfigModel.CouponEnabledFrom = _dtpCouponEnabledFrom.SelectedDate?.Date;
                    _serverConfigModel.CouponEnabledTo = _dtpCouponEnabledTo.SelectedDate?.Date;
                    _serverConfigModel.CouponAsDiscount = _chkCouponAsDiscount.IsChecked.GetValueOrDefault();
                    _serverConfigModel.CouponAdditionalText = _txtCouponAdditionalText.Text;
                    _serverConfigModel.CouponPromoIn = _chkCouponPromoIn.IsChecked.GetValueOrDefault();
                    _serverConfigModel.CouponBrandIn = _txtCouponBrandIn.Text;
                    // Selected department objects are reduced to their IDs. A null SelectedItems
                    // gives a null array, not an empty one.
                    _serverConfigModel.CouponDepartmentIn = _cmbCouponDepartmentIn.SelectedItems?.Cast<DepartmentModel>().Select(s => s.ID).ToArray();
                    _serverConfigModel.CouponPromoOut = _chkCouponPromoOut.IsChecked.GetValueOrDefault();
                    _serverConfigModel.CouponBrandOut = _txtCouponBrandOut.Text;
                    _serverConfigModel.CouponDepartmentOut = _cmbCouponDepartmentOut.SelectedItems?.Cast<DepartmentModel>().Select(s => s.ID).ToArray();



                    // The server's reply replaces the local model. Once it is stored, the fiscal
                    // regime combo is bound to it again, so later reads of IsChanged and the bound
                    // control refer to that returned instance.
                    ServerConfigModel saved = _service.AddOrUpdateServerConfig(_serverConfigModel);

                    // A null reply means the server refused or failed the update. The error popup
                    // is shown, the page keeps its model for another save or close, and alerts
                    // are not attempted.
                    if (saved == null)
                    {
                        // Returning here leaves _avvisiCambiati untouched, so alert edits stay
                        // pending for the next save.
                        new PopUp(TypePopUp.Error, _Labels.AddOrUpdateError, this).ShowEx();
                        return false;
                    }
                    _serverConfigModel = saved;
                    AddBinding(_cmbSocietySdiFiscalFormat, "_SocietySdiFiscalFormatInt", System.Windows.Controls.Primitives.Selector.SelectedValueProperty, _serverConfigModel);
                    // Alert settings are saved only after the config save has succeeded. If that
                    // alert save fails, the config stays stored on the server, but save() still
                    // returns false and no success popup appears.
                    if (!salvaAvvisi())
                    {
                        return false;
                    }
                    // Shown only when both the config and the alert settings went through.
                    new PopUp(TypePopUp.Right, _Labels.SaveDone, this).ShowEx();
                }
                else
                {
                    // validate() has already shown its own specific error; this general warning
                    // follows it and is shown without an owner window.
                    new PopUp(TypePopUp.Warning, _Labels.ErrorValidation, null, TextBlockDictionary.Center).ShowEx();
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception from copying values, the service or the alert save ends here, so
                // the caller gets false instead of an exception.
                Logger.Error(ex);
                new PopUp(TypePopUp.Error, _Labels.AddOrUpdateError, this).ShowEx();
                return false;
            }
        }

        /// <summary>
        /// Sends the alert settings only when the server offers them and something has changed.
        /// Otherwise it does nothing and reports success so save() can finish. A non-null error
        /// from the service is shown in a popup and makes it return false.
        /// </summary>
        private bool salvaAvvisi()
        {
            if (_impostazioniAvvisi?.Disponibili != true || !_avvisiCambiati)
            {
                return true;
            }
            // All seven values come straight from the controls, nulls included. The service
            // returns an error value, and null means success.
            var errore = _service.SalvaImpostazioniAvvisi(new ImpostazioniAvvisiModel
            {
                LottiCritici = _intAvvisiLottiCritici.Value,
                LottiImportanti = _intAvvisiLottiImportanti.Value,
                Scaduti = _intAvvisiScaduti.Value,
                Pagamenti = _intAvvisiPagamenti.Value,
                Promo = _intAvvisiPromo.Value,
                RipetiCriticiOre = _intAvvisiRipetiOre.Value,
                CreditoIaSotto = _dblAvvisiCreditoIa.Value
            });
            if (errore != null)
            {
                new PopUp(TypePopUp.Error, string.Format(_Labels.AlertsSettingsNotSaved , errore), this).ShowEx();
                return false;
            }
            // Cleared only after success, so a failed attempt keeps the close prompt active.
            _avvisiCambiati = false;
            // If the global Home is a Home page, AggiornaAvvisi is called on it after the new
            // settings are stored.
            if (GlobalProperty.Instance().Home is Home home)
            {
                home.AggiornaAvvisi();
            }
            return true;
        }

        /// <summary>
        /// The result of save() is ignored here, because every failure has already shown its popup.
        /// </summary>
        private void _btnSave_Click(object sender, RoutedEventArgs e)
        {
            save();
        }

        /// <summary>
        /// Checks rules before anything is copied. With CeDi sync on, a price group and a supplier
        /// must be chosen, and the lot warning threshold must exceed the critical one. It stops at
        /// the first failing rule and shows that rule's error popup.
        /// </summary>
        private bool validate()
        {
            // This reads the checkbox, the value save() stores once validation passes.
            if (_chkCeDiSync.IsChecked.GetValueOrDefault())
            {
                if (_cmbCeDiPriceGroup.SelectedValue == null)
                { 
                    new PopUp(TypePopUp.Error, _Labels.CediPriceGroupNotValid, this).ShowEx();
                    return false;
                }
                if (_cmbCeDiSupplier.SelectedValue == null)
                {
                    new PopUp(TypePopUp.Error, _Labels.CediSupplierNotValid, this).ShowEx();
                    return false;
                }
            }

            // Skipped when either lot box is empty; the null-conditional also covers controls that
            // were not created. For example, critical 10 with warning 7 fails, while warning 20
            // passes.
            if (_intAvvisiLottiCritici?.Value != null
                && _intAvvisiLottiImportanti?.Value != null
                && _intAvvisiLottiImportanti.Value <= _intAvvisiLottiCritici.Value)
            {
                new PopUp(TypePopUp.Error, _Labels.AlertSetWarningAfterCritical, this).ShowEx();
                return false;
            }

            return true;
        }

        private void _btnDefault_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Prompts only when the model's IsChanged or the alert flag is set. The page closes when
        /// the answer is no, or when it is yes and save() succeeds; a failed save keeps the page
        /// open. A null DialogResult counts as yes, so dismissing the question attempts a save.
        /// </summary>
        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (_serverConfigModel.IsChanged || _avvisiCambiati)
            {
                PopUp popUp = new PopUp(TypePopUp.Question, _Labels.SavingBeforeClose, null, TextBlockDictionary.Center);
                popUp.ShowEx();
                if ((popUp.DialogResult ?? true) && !save())
                {
                    return;
                }
            }
            Close();
        }

        protected override void OnDispose()
        {
        }

        protected override void OnFinalize()
        {
        }
    }
}
