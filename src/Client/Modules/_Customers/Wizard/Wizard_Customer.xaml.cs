/*
 * Creates or edits a customer record in a single-page wizard step. The constructor picks the step
 * types and keeps the model and service. Drawing builds the tabs, binds some controls straight to
 * the CustomerModel, and fills the other fields from the model when editing. AfterLoad fills the
 * nation list on a background task and marshals back to the UI thread. The button handlers for
 * postal code, IBAN and VAT number write their results into the same fields. Validate copies the
 * unbound fields into the model only after every check passes, then hands the model back to the
 * wizard.
 */
using StandardHelper.Helper;
using System;
using System.Windows.Controls;
using VisualApplicationFramework;
using Common.GlobalProperties;
using Common.Helper;
using Common.Model;
using System.Threading.Tasks;
using Common.Model.Filter;
using StandardHelper.Helper.DTO;
using Common.Enum;
using System.Windows;
using VisualApplicationFramework.Wizard;
using System.Windows.Data;
using Common.StringFormat;
using Client.ObjectProviders;
using Common.Helper.Extention;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using System.Linq;
using CR_ClientManagerService;
using NerpLabels._Labels;
using _Labels = NerpLabels._Labels;
using Client.Services;

namespace Client.Modules._Customers.Wizard
{
    public partial class Wizard_Customer : AncestralStepWizard
    {
        /// <summary>
        /// Source of every lookup in this step: nations, postal code rows, server slaves, and the
        /// price group and payment type lists behind the virtual combos.
        /// </summary>
        private Service _service;

        private TextBox _txtCustomer;
        private TextBox _txtFiscalCode;
        private TextBox _txtVatNumber;
        private TextBox _txtIBAN;
        private TextBox _txtBank;
        private TextBox _txtCity;
        private TextBox _txtAddress;
        private TextBox _txtSdiCode;
        private TextBox _txtProvince;
        private TextBox _txtPostalCode;
        private TextBox _txtEmail;
        private TextBox _txtFax;
        private TextBox _txtTel;
        private TextBox _txtCell;
        private TextBox _txtWebSite;
        private TextBox _txtValue;
        private TextBox _txtPec;
        private TextBox _txtPoints;
        private TextBox _txtCodeToShow;
        private TextBox _txtExternalID;

        private DatePicker _dtpBirthDate;
        private ComboBox _cmbPriceGroup;
        private ComboBox _cmbJuridicalEntity;
        private ComboBox _cmbDefaultPayment;
        private ComboBox _cmbNation;
        private ComboBox _cmbCodeType;
        private ComboBox _cmbGenders;
        private CheckBox _chkPriceAtCost;

        private ClientManagerService _client;
        /// <summary>
        /// The record being created or edited. Bound controls write into it as the user edits,
        /// while the plain text fields reach it only in Validate.
        /// </summary>
        private CustomerModel _currModel;

        private TabItem _tabGeneral;
        private TabItem _tabLocation;
        private TabItem _tabContacts;
        private TabItem _tabOtherLocation;
        private TabItem _tabFidelity;

        private DataGrid _dtgOtherLocation;

        public Wizard_Customer(CustomerModel customerModel, string title, Service service, ClientManagerService client)
       : base(customerModel, title, StepType.DrawingPage | StepType.Validation | (customerModel.ID == 0 ? StepType.None : StepType.Delete))
        {
            InitializeComponent();
            this._currModel = customerModel;
            _service = service;
            _client = client;
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            // The nation list is fetched off the UI thread so loading does not block.
            // Dispatcher.Invoke moves the combo work back to the UI thread, and the
            // null-conditional skips it if there is no dispatcher. _cmbNation must already exist
            // from Drawing by the time this callback runs.
            _ = Task.Run(() =>
            {

                var nations = _service.GetNations(new NationsFilter() { All = true });

                    Dispatcher?.Invoke(() =>
                    {

                        CiD.AddSource(_cmbNation, nations, nameof(NationModel.Nation), nameof(NationModel.NationTranslate));

                        // An edited record selects its stored Country. A new record starts on
                        // "IT", the same default that new rows in the other-locations grid get.
                        if (IsEdit)
                        {
                            _cmbNation.SelectedValue = _currModel.Country;
                        }
                        else
                        {
                            _cmbNation.SelectedValue = "IT";
                        }

                    });

            });
        }

        protected override void Drawing()
        {

            System.Windows.Controls.WrapPanel wp;

            // The tab control becomes the whole content of the step, and each region below adds
            // one tab to it.
            this._tab = CiD.AddTabControl(null, TabControlDictionary.Lingua_Modello_Nazione);

            Content = this._tab;

            #region tabGeneral
            _tabGeneral = CiD.AddTabItem(_tab, _Labels.Labels.General);
            wp = CiD.AddWrapPanel(_tabGeneral, wrapPanelDictionary: WrapPanelDictionary.Nation);

            _txtCustomer = CiD.AddTextBox(wp, _Labels.Labels.Customer, textBox: TextBoxDictionary.Lingua_Modello_Nazione, lb: LabelDictionary.Default);
            _txtFiscalCode = CiD.AddTextBox(wp, _Labels.Labels.FiscalCode, textBox: TextBoxDictionary.Descrizione, lb: LabelDictionary.Default);
            // Returns a pair: Item1 is the text box and Item2 is the button beside it, whose Click
            // is wired to the check handler.
            var sp = CiD.AddTextBoxAndButton(wp, _Labels.Labels.VatNumber, _Labels.Labels.Check_Img, LabelDictionary.Default);
            _txtVatNumber = sp.Item1; sp.Item2.Click += vatNumberCheck;
            _dtpBirthDate = CiD.AddDatePicker(wp, _Labels.Labels.BirthDate, LabelDictionary.Default, datePicker: DatePickerDictionary.Orario);
            _cmbGenders = CiD.AddComboBox(wp, _Labels.Labels.Gender, LabelDictionary.Default);
            // Only these three Genders values are offered in the combo.
            CiD.AddSourceEnum(_cmbGenders, typeof(Genders), new[] { (int)Genders.Empty, (int)Genders.Male, (int)Genders.Female });
            sp = CiD.AddTextBoxAndButton(wp, _Labels.Labels.IBAN, _Labels.Labels.Check_Img, LabelDictionary.Default, textBox: TextBoxDictionary.Nation);
            _txtIBAN = sp.Item1; _txtIBAN.MinWidth = 300; sp.Item2.Click += ibanCheck;
            _txtBank = CiD.AddTextBox(wp, _Labels.Labels.Bank, textBox: TextBoxDictionary.Descrizione, lb: LabelDictionary.Default);
            // The provider calls getFilterPriceGroup to build its query from the text typed into
            // the combo.
            _cmbPriceGroup = CiD.AddVirtualComboBox(wp, _Labels.Labels.PriceGroup, new PriceGroupsProvider(this._service, getFilterPriceGroup), 20, nameof(PriceGroupsModel.PriceGroup), nameof(PriceGroupsModel.ID), LabelDictionary.Default);
            // The whole PriceGroupsModel is bound through SelectedItem. Validate reads
            // _currModel.PriceGroup, so it depends on this binding rather than on any field copied
            // later.
            CiD.AddBinding(_cmbPriceGroup, nameof(CustomerModel.PriceGroup), System.Windows.Controls.Primitives.Selector.SelectedItemProperty, this._currModel);
            _cmbDefaultPayment = CiD.AddVirtualComboBox(wp, _Labels.Labels.DefaultPayment, new PaymentTypesProvider(this._service, getFilterPaymentType), 20, nameof(PaymentTypesModel.PaymentType), nameof(PaymentTypesModel.ID), LabelDictionary.Default);
            // Unlike the price group, the payment combo binds SelectedValue, so DefaultPayment
            // receives the value member rather than the item.
            CiD.AddBinding(_cmbDefaultPayment, nameof(CustomerModel.DefaultPayment), System.Windows.Controls.Primitives.Selector.SelectedValueProperty, this._currModel);
            _cmbJuridicalEntity = CiD.AddComboBox(wp, _Labels.Labels.JuridicalEntity, LabelDictionary.Default);
            CiD.AddSourceEnum(_cmbJuridicalEntity, typeof(JuridicalEntity));
            // The combo is bound through the int-typed _JuridicalEntityInt property, and Validate
            // then checks JuridicalEntity for null.
            CiD.AddBinding(_cmbJuridicalEntity, nameof(CustomerModel._JuridicalEntityInt), System.Windows.Controls.Primitives.Selector.SelectedValueProperty, this._currModel);
            _txtSdiCode = CiD.AddTextBox(wp, _Labels.Labels.SdiCode, lb: LabelDictionary.Default);
            // Default for new records. The edit branch below overwrites it with the stored
            // CodeSdi.
            _txtSdiCode.Text = "0000000";
            _txtPec = CiD.AddTextBox(wp, _Labels.Labels.Pec, lb: LabelDictionary.Default);
            _txtValue = CiD.AddTextBox(wp, _Labels.Labels.Value, lb: LabelDictionary.Default);
            // The account value is display only and is filled, formatted as currency, only when
            // editing.
            _txtValue.IsReadOnly = true;
            _chkPriceAtCost = CiD.AddCheckBox(wp, _Labels.Labels.PriceAtCost, LabelDictionary.Default);
            _chkPriceAtCost.IsChecked = false;
            CiD.AddBinding(_chkPriceAtCost, nameof(CustomerModel.PriceAtCost), System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, this._currModel);
            // Only unbound controls are filled here. Bound controls take their values from
            // _currModel through their bindings.
            if (IsEdit)
            {
                _txtCustomer.Text = _currModel.Customer;
                _txtFiscalCode.Text = _currModel.FiscalCode;
                _txtVatNumber.Text = _currModel.VatNumber;
                _txtIBAN.Text = _currModel.IBAN;
                _txtBank.Text = _currModel.Bank;
                // An edited record without a price group leaves the combo with no selection.
                _cmbPriceGroup.SelectedValue = _currModel.PriceGroup?.ID;
                _dtpBirthDate.SelectedDate = _currModel.BirthDate;
                // Converted to a nullable int to match the integer values the enum source was
                // built with, so an unset gender selects nothing.
                _cmbGenders.SelectedValue = _currModel.Gender.ToIntOrNull();
                _txtSdiCode.Text = _currModel.CodeSdi;
                _txtValue.Text = _currModel.ValueAccount.ToString(LR_StringFormat.CurrencyToString);
                _txtPec.Text = _currModel.Pec;
            }
            #endregion

            #region tabContacts
            _tabContacts = CiD.AddTabItem(_tab, _Labels.Labels.Contacts);
            wp = CiD.AddWrapPanel(_tabContacts, wrapPanelDictionary: WrapPanelDictionary.Nation);
            _txtEmail = CiD.AddTextBox(wp, _Labels.Labels.Email);
            _txtFax = CiD.AddTextBox(wp, _Labels.Labels.Fax);
            _txtTel = CiD.AddTextBox(wp, _Labels.Labels.Tel);
            _txtCell = CiD.AddTextBox(wp, _Labels.Labels.Cell);
            _txtWebSite = CiD.AddTextBox(wp, _Labels.Labels.WebSite);
            if (IsEdit)
            {
                _txtEmail.Text = _currModel.Email;
                _txtFax.Text = _currModel.Fax;
                _txtTel.Text = _currModel.Tel;
                _txtCell.Text = _currModel.Cell;
                _txtWebSite.Text = _currModel.WebSite;
            }
            #endregion

            #region tabLocation

            _tabLocation = CiD.AddTabItem(_tab, _Labels.Labels.Location);
            wp = CiD.AddWrapPanel(_tabLocation, wrapPanelDictionary: WrapPanelDictionary.Nation);
            _cmbNation = CiD.AddComboBox(wp, _Labels.Labels.Country);
            // Selection only: the country must come from the list filled in AfterLoad or from a
            // postal code lookup.
            _cmbNation.IsReadOnly = true;
            sp = CiD.AddTextBoxAndButton(wp, _Labels.Labels.PostalCode, _Labels.Labels.Search_Img, textBox: TextBoxDictionary.Nation);
            _txtPostalCode = sp.Item1;
            sp.Item2.Click += postalCodeSearch;
            _txtProvince = CiD.AddTextBox(wp, _Labels.Labels.Province);            
            _txtCity = CiD.AddTextBox(wp, _Labels.Labels.City);
            _txtAddress = CiD.AddTextBox(wp, _Labels.Labels.Address, textBox: TextBoxDictionary.Lingua_Modello_Nazione);
            if (IsEdit)
            {
                _txtCity.Text = _currModel.City;
                _txtAddress.Text = _currModel.Address;
                _txtPostalCode.Text = _currModel.PostalCode;
                _txtProvince.Text = _currModel.Province;
            }

            #endregion

            #region tabOtherLocation
            _tabOtherLocation = CiD.AddTabItem(_tab, _Labels.Labels.OtherLocation);

            _dtgOtherLocation = CiD.AddDataGrid(_tabOtherLocation);

            // Star widths are relative: Location 2, City 2, Province 1, Country 1, PostalCode 1,
            // Address 4, a total of 11. So Address gets 4/11 of the width left after the 50-pixel
            // delete column.
            _dtgOtherLocation.Columns.Add(new DataGridTextColumnCustom(nameof(OtherLocationModel.Location), _Labels.Labels.Location, new System.Windows.Controls.DataGridLength(2, System.Windows.Controls.DataGridLengthUnitType.Star)));
            _dtgOtherLocation.Columns.Add(new DataGridTextColumnCustom(nameof(OtherLocationModel.City), _Labels.Labels.City, new System.Windows.Controls.DataGridLength(2, System.Windows.Controls.DataGridLengthUnitType.Star)));
            _dtgOtherLocation.Columns.Add(new DataGridTextColumnCustom(nameof(OtherLocationModel.Province), _Labels.Labels.Province, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star)));
            _dtgOtherLocation.Columns.Add(new DataGridTextColumnCustom(nameof(OtherLocationModel.Country), _Labels.Labels.Country, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star)));
            _dtgOtherLocation.Columns.Add(new DataGridTextColumnCustom(nameof(OtherLocationModel.PostalCode), _Labels.Labels.PostalCode, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star)));
            _dtgOtherLocation.Columns.Add(new DataGridTextColumnCustom(nameof(OtherLocationModel.Address), _Labels.Labels.Address, new System.Windows.Controls.DataGridLength(4, System.Windows.Controls.DataGridLengthUnitType.Star)));
            
            var dataGridDelete = new DataGridColumnButtonCustom(_Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), buttonDictionary: ButtonDictionary.Elimina);
            _dtgOtherLocation.Columns.Add(dataGridDelete);
            dataGridDelete.OnClick += (object sender, RoutedEventArgs e) =>
            {
                // The new-item placeholder row is excluded. Removal builds a fresh list without
                // the selected instance, compared by reference. For example, deleting the second
                // of three rows leaves a list of two.
                if (_dtgOtherLocation.SelectedItem != null && _dtgOtherLocation.SelectedItem != CollectionView.NewItemPlaceholder)
                    _dtgOtherLocation.ItemsSource = _dtgOtherLocation.ItemsSource.Cast<OtherLocationModel>().Where(t => t != _dtgOtherLocation.SelectedItem).ToList();
            };

            // The grid edits a copy of the model's array, so adds and deletes reach OtherLocations
            // only when Validate writes the list back.
            _dtgOtherLocation.ItemsSource = _currModel.OtherLocations.ToList();
            _dtgOtherLocation.InitializingNewItem += (sender, e) =>
            {
                // New grid rows are linked to this customer's ID and default to country "IT". For
                // a new customer the ID is 0.
                if (e.NewItem is OtherLocationModel item)
                {
                    item.CustID = _currModel.ID;
                    item.Country = "IT";
                }
            };

            #endregion

            #region Server Map
            // The server map tab is drawn only when the session token reports a DevServer. Its
            // slave list is fetched synchronously on the UI thread.
            if (GlobalProperty.Instance().Token.ServerType == ServerType.DevServer)
            {
                var serverSlave = _service.GetServerSlaves(new ServerSlaveFilter() { All = true });
                DrawingTabServerMap(serverSlave, _currModel);
            }
            #endregion

            #region tabFidelity

            _tabFidelity = CiD.AddTabItem(_tab, _Labels.Labels.Fidelity);
            wp = CiD.AddWrapPanel(_tabFidelity, wrapPanelDictionary: WrapPanelDictionary.Nation);
            // Points are shown read-only. CodeToShow, CodeType and ExternalID below write straight
            // to the model through bindings.
            _txtPoints = CiD.AddTextBox(wp, _Labels.Labels.Points);
            _txtPoints.IsReadOnly = true;
            _txtCodeToShow = CiD.AddTextBox(wp, _Labels.Labels.CodeToShow);
            CiD.AddBinding(_txtCodeToShow, nameof(CustomerModel.CodeToShow), System.Windows.Controls.TextBox.TextProperty, this._currModel);
            _cmbCodeType = CiD.AddComboBox(wp, _Labels.Labels.CodeType);
            // Only these three barcode types are offered.
            CiD.AddSourceEnum(_cmbCodeType, typeof(BarcodeType), new[] { (int)BarcodeType.EAN13, (int)BarcodeType.Code128, (int)BarcodeType.QRCode });
            CiD.AddBinding(_cmbCodeType, nameof(CustomerModel._CodeTypeInt), System.Windows.Controls.Primitives.Selector.SelectedValueProperty, this._currModel);
            _txtExternalID = CiD.AddTextBox(wp, _Labels.Labels.ExternalID);
            CiD.AddBinding(_txtExternalID, nameof(CustomerModel.ExternalID), System.Windows.Controls.TextBox.TextProperty, this._currModel);
            
            #endregion


        }

        #region Functions

        /// <summary>
        /// Needs exactly five characters before querying. Any other length, or a lookup that
        /// returns nothing, falls through to the error popup. For example, "0012" fails at once. On
        /// a match the user picks a city in a popup, and on OK that row's city, CAP, nation and
        /// province replace the location fields.
        /// </summary>
        private void postalCodeSearch(object sender, RoutedEventArgs e)
        {

            if (_txtPostalCode.Text.Length == 5)
            {
                var caps = this._service.GetCaps(new CapTableFilter() { CAP = _txtPostalCode.Text });
                if (caps != null && caps.Length > 0)
                {
                    PopUp popup = new PopUp(TypePopUp.Input, _Labels.Labels.SelectCity);
                    ComboBox comboBox = CiD.AddComboBox(popup.ControlWrapPanel, _Labels.Labels.City);
                    CiD.AddSource(comboBox, caps, nameof(CapTableModel.City), "City");
                    popup.ShowEx();
                    if (popup.DialogResult == true)
                    {
                        // Confirming with no selection changes nothing.
                        if (comboBox.SelectedItem is CapTableModel model)
                        {
                            _txtCity.Text = model.City;
                            _txtPostalCode.Text = model.CAP;
                            _cmbNation.SelectedValue = model.Nation;
                            _txtProvince.Text = model.Province;
                        }
                    }

                    // Returning here skips the error popup whether the dialog was confirmed or
                    // cancelled.
                    return;
                }

            }

            new PopUp(TypePopUp.Error, _Labels.Labels.PostalCodeNotValid).ShowEx();

        }

        private void ibanCheck(object sender, RoutedEventArgs e)
        {
            // An empty IBAN is reported as invalid without calling the validator.
            if (!_txtIBAN.Text.IsNullOrEmpties() && BusinessHelper.ValidateBankAccount(_txtIBAN.Text))
            {
                new PopUp(TypePopUp.Success, _Labels.Labels.IbanValid).ShowEx();
            }
            else
            {
                new PopUp(TypePopUp.Error, _Labels.Labels.IbanNotValid).ShowEx();
            }
        }

        /// <summary>
        /// No next page: the customer wizard is a single step.
        /// </summary>
        public override AncestralStepWizard GetNextStepPage()
        {
            return null;
        }

        /// <summary>
        /// No previous page either, for the same reason.
        /// </summary>
        public override AncestralStepWizard GetPreviousStepPage()
        {
            return null;
        }

        /// <summary>
        /// Checks run in order, and the first failure shows its message and returns false. In that
        /// case the unbound fields are not copied, though bound properties may already hold the
        /// user's edits. A record passes with either a VAT number or a fiscal code. An empty
        /// province passes, while "ABC" fails the two-character limit.
        /// </summary>
        public override bool Validate()
        {
            try
            {
                if (_txtCustomer.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Error, _Labels.Labels.CustomerNotValid, null, TextBlockDictionary.Default).ShowEx();
                    return false;
                }

                if (_txtVatNumber.Text.IsNullOrEmpties() && _txtFiscalCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Error, _Labels.Labels.VatNumberNotValid, null, TextBlockDictionary.Default).ShowEx();
                    return false;
                }
                // A price group with ID 0 counts the same as no price group.
                if (_currModel.PriceGroup == null || _currModel.PriceGroup.ID == 0)
                {
                    new PopUp(TypePopUp.Error, _Labels.Labels.PriceGroupNotValidNotValid, null, TextBlockDictionary.Default).ShowEx();
                    return false;
                }
                if (_currModel.JuridicalEntity == null)
                {
                    new PopUp(TypePopUp.Error, _Labels.Labels.JuridicalEntityNotValid, null, TextBlockDictionary.Default).ShowEx();
                    return false;
                }
                if (_txtProvince.Text.Length > 2)
                {
                    new PopUp(TypePopUp.Error, _Labels.Labels.ProvinceLenghMustBe2, null, TextBlockDictionary.Default).ShowEx();
                    return false;
                }
                if (validatOtherLocations() == false)
                {
                    new PopUp(TypePopUp.Error, _Labels.Labels.OtherLocationsNotValid, null, TextBlockDictionary.Default).ShowEx();
                    return false;
                }

                // Writes the grid's current rows back as an array, including rows the user added
                // or deleted.
                _currModel.OtherLocations = _dtgOtherLocation.ItemsSource.Cast<OtherLocationModel>().ToArray();
                _currModel.Customer = _txtCustomer.Text;                
                _currModel.FiscalCode = _txtFiscalCode.Text;
                _currModel.VatNumber = _txtVatNumber.Text;
                _currModel.IBAN = _txtIBAN.Text;
                _currModel.Bank = _txtBank.Text;
                _currModel.Email = _txtEmail.Text;
                _currModel.Fax = _txtFax.Text;
                _currModel.Tel = _txtTel.Text;
                _currModel.Cell = _txtCell.Text;
                _currModel.WebSite = _txtWebSite.Text;
                // Country stays null if no nation is selected.
                _currModel.Country = _cmbNation.SelectedValue?.ToString();
                _currModel.City = _txtCity.Text;
                _currModel.Address = _txtAddress.Text;
                _currModel.Province = _txtProvince.Text;
                _currModel.PostalCode = _txtPostalCode.Text;
                _currModel.Pec = _txtPec.Text;
                _currModel.CodeSdi = _txtSdiCode.Text;                    
                _currModel.BirthDate = _dtpBirthDate.SelectedDate;
                // Maps the selected int back to Genders, yielding null when nothing is selected.
                _currModel.Gender = _cmbGenders.SelectedValue?.ToIntOrNull().ToEnumOrNull<Genders>();
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                // Stamped with local time at the moment of validation.
                _currModel.UpdateDate = DateTime.Now;
                // Called whether or not the server map tab was drawn.
                SetServerMap(_currModel);

                // Hands the finished model to the wizard and asks the page wizard to refresh its
                // view. If PageWizard is not a PageWizard, the member access throws and the catch
                // below returns false.
                ModelResult = _currModel;
                (PageWizard as PageWizard).RefreshView = true;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception raised during checks or copying is passed to the Error extension,
                // and validation fails.
                ex.Error();
                return false;
            }
        }

        /// <summary>
        /// Builds the filter from the combo's typed text. While _cmbPriceGroup is still null, an
        /// empty filter is returned.
        /// </summary>
        private PriceGroupsFilter getFilterPriceGroup()
        {
            var f = new PriceGroupsFilter();
            if (_cmbPriceGroup != null)
            {
                f.PriceGroup = _cmbPriceGroup.Text;
            }
            return f;
        }

        /// <summary>
        /// Same pattern as the price group filter, for the payment type combo.
        /// </summary>
        private PaymentTypeFilter getFilterPaymentType()
        {
            var f = new PaymentTypeFilter();
            if (_cmbDefaultPayment != null)
            {
                f.PaymentType = _cmbDefaultPayment.Text;
            }
            return f;
        }

        /// <summary>
        /// Uses the selected nation value as the country argument for the VAT check. On success the
        /// company name, address, postal code, city and province replace whatever was typed. With
        /// no nation selected, ToString throws, and the catch reports the error. An empty VAT
        /// number does nothing.
        /// </summary>
        private void vatNumberCheck(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!_txtVatNumber.Text.IsNullOrEmpties())
                {
                    var lan = _cmbNation.SelectedValue.ToString();
                    var result = BusinessHelper.ValidateVatNumber(_txtVatNumber.Text, lan);
                    if (result.Valid)
                    {
                        new PopUp(TypePopUp.Success, _Labels.Labels.VatNumberValid).ShowEx();
                        _txtCustomer.Text = result.Society;
                        _txtAddress.Text = result.Address;
                        _txtPostalCode.Text = result.PostalCode;
                        _txtCity.Text = result.City;
                        _txtProvince.Text = result.Province;
                    }
                    else
                    {
                        new PopUp(TypePopUp.Error, _Labels.Labels.VatNumberNotValid).ShowEx();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Error();
            }
        }
        #endregion

        private bool validatOtherLocations()
        {
            return true;
        }

    }
}
