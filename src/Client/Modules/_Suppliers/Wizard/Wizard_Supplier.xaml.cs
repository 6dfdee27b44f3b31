/*
 * Builds and runs a single-page wizard for creating or editing a supplier. Drawing creates tabs
 * for general data, contacts, location, other locations and rebilling, plus a server map tab on a
 * master server, and fills the controls from the model when editing. AfterLoad then loads the
 * nation list on a background task and hands it back to the UI thread to fill and preselect the
 * country combo. Buttons beside the VAT number, IBAN and postal code fields call validation or
 * lookup services and copy the results into the form. Validate checks the input, then copies the
 * form's values into the same SupplierModel instance given to the constructor and publishes it as
 * the wizard result.
 */
using ClientModule.CS_ObjectProviders.Discovery;
using Common.Helper.Extention;
using Common.Model;
using StandardHelper.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;

namespace Client.Modules._Suppliers.Wizard
{
	/// <summary>
	/// Logica di interazione per Wizard_Supplier.xaml
	/// </summary>
	public partial class Wizard_Supplier : VisualApplicationFramework.AncestralStepWizard
	{
		#region " Membri "
		private Services.Service _service;
		private TextBox _txtSociety;
		private TextBox _txtVatNumber;
		private TextBox _txtIBAN;
		private TextBox _txtRefernt;
		private TextBox _txtBank;
		private TextBox _txtCity;
		private TextBox _txtProvince;
		private TextBox _txtAddress;
		private TextBox _txtPostalCode;
		private TextBox _txtEmail;
		private TextBox _txtFax;
		private TextBox _txtTel;
		private TextBox _txtCell;
		private TextBox _txtWebSite;
		private TextBox _txtValue;
		private TextBox _txtImportAlias;
		private CheckBox _chkRebilling;
		private CheckBox _chkImportAsPackingSlip;
		private TextBox _txtRebillingNo;
		private ComboBox _cmbRebillingFor;
		private ComboBox _cmbDefaultPayment;
		private ComboBox _cmbNation;
		private Xceed.Wpf.Toolkit.TimeSpanUpDown _tsLeadTime;
		/// <summary>
		/// Index 0 is Monday through index 6 Sunday, and index i also maps to bit i of
		/// SupplierModel.DeliveryDays, so this order must match both the loop that reads the mask
		/// and the loop that writes it.
		/// </summary>
		private CheckBox[] _chkGiorniConsegna;
		private IntegerUpDown _intGiorniScorta;
		private DoubleUpDown _dblMaxAddCost;

		/// <summary>
		/// Same instance passed to the constructor: Validate changes it in place and returns it as
		/// ModelResult, and the default-payment binding writes to it directly.
		/// </summary>
		private SupplierModel _currModel;
		private TabItem _tabGeneral;
		private TabItem _tabLocation;
		private TabItem _tabContacts;
		private TabItem _tabRebilling;
		private TabItem _tabOtherLocation;

		private DataGrid _dtgOtherLocation;
		/// <summary>
		/// Used only to open the supplier discovery dialog when F1 is pressed in the
		/// other-locations grid.
		/// </summary>
		private CR_ClientManagerService.ClientManagerService _client;
		#endregion " Membri "

		#region " Costruttori " 
		/// <summary>
		/// The step type always includes Operation and adds Rollback only when the supplier already
		/// has a nonzero ID, so a new supplier (ID 0) gets Operation alone.
		/// </summary>
		public Wizard_Supplier(SupplierModel supplierModel, string title, Services.Service service, CR_ClientManagerService.ClientManagerService client)
			: base(supplierModel, title, VisualApplicationFramework.Wizard.StepType.Operation | (supplierModel.ID == 0 ? VisualApplicationFramework.Wizard.StepType.None : VisualApplicationFramework.Wizard.StepType.Rollback))
		{
			this.InitializeComponent();
			this._currModel = supplierModel;
			this._service = service;
			this._client = client;
		}
		#endregion " Costruttori "


		#region " Ancestral Wizard "
		/// <summary>
		/// Relies on Drawing having already created _txtSociety and _cmbNation. The nation query
		/// runs on a thread-pool task so the window is not blocked, and the combo is filled through
		/// Dispatcher.Invoke because WPF controls may only be touched on their own UI thread.
		/// </summary>
		protected override void AfterLoad(object sender, EventArgs e)
		{
			base.AfterLoad(sender, e);
			_txtSociety.Focus();

			Task.Run(delegate {
				var nations = _service.GetNations(new Common.Model.Filter.NationsFilter(false,false) { All = true});
				Dispatcher?.Invoke(delegate {
					VisualApplicationFramework.CiD.AddSource(_cmbNation, nations, nameof(NationModel.Nation), nameof(NationModel.NationTranslate));
					// Edit mode preselects the stored country, while a new supplier defaults to
					// "IT". Until this callback runs the combo has no items or selection, so code
					// that reads its SelectedValue can see null.
					if (IsEdit)
						_cmbNation.SelectedValue = _currModel.Country;
					else
						_cmbNation.SelectedValue = "IT";

				});
			});


		}

		/// <summary>
		/// Builds the whole UI in code, one tab at a time, and keeps each control in a field for
		/// Validate. Each tab's controls are filled from _currModel only when IsEdit is true, so a
		/// new supplier starts with the control defaults. The rebilling supplier list is loaded
		/// synchronously here, unlike the nation list.
		/// </summary>
		protected override void Drawing()
		{
			_tab = VisualApplicationFramework.CiD.AddTabControl(null, (VisualApplicationFramework.TabControlDictionary)(VisualApplicationFramework.TabControlDictionary.Standard | VisualApplicationFramework.TabControlDictionary.StandardBackgroundColor));

			this.Content = _tab;

			_tabGeneral = VisualApplicationFramework.CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.General, (VisualApplicationFramework.TabItemDictionary)(VisualApplicationFramework.TabItemDictionary.Standard | VisualApplicationFramework.TabItemDictionary.StandardBackgroundColor | VisualApplicationFramework.TabItemDictionary.StandardForegroundColor));
			var wrapPanel = VisualApplicationFramework.CiD.AddWrapPanel(_tabGeneral);

			_txtSociety = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Society, (VisualApplicationFramework.TextBoxDictionary)VisualApplicationFramework.TextBoxDictionary.MultiLine);

			var txt_btnv = VisualApplicationFramework.CiD.AddTextBoxAndButton(wrapPanel, NerpLabels._Labels.Labels.VatNumber, NerpLabels._Labels.Labels.Check_Img);
			_txtVatNumber = txt_btnv.Item1;
			txt_btnv.Item2.Click += vatNumberCheck;

			txt_btnv = VisualApplicationFramework.CiD.AddTextBoxAndButton(wrapPanel, NerpLabels._Labels.Labels.IBAN, NerpLabels._Labels.Labels.Check_Img);
			_txtIBAN = txt_btnv.Item1;
			_txtIBAN.MinWidth = 300;

			txt_btnv.Item2.Click += ibanCheck;
			_txtRefernt = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Referent);
			_txtBank = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Bank);
			_tsLeadTime = VisualApplicationFramework.CiD.AddTimeSpanUpDown(wrapPanel, NerpLabels._Labels.Labels.LeadTime, VisualApplicationFramework.LabelDictionary.Standard, VisualApplicationFramework.TimeSpanUpDownDictionary.Standard);
			// The spinner will not go below one day, yet Validate stores a zero lead time if the
			// spinner is cleared.
			_tsLeadTime.Minimum = new TimeSpan(1, 0, 0, 0);

			var stpGiorniConsegna = VisualApplicationFramework.CiD.AddStackPanel(wrapPanel, orientation: Orientation.Vertical, spaceBetween: false);
			stpGiorniConsegna.ToolTip = NerpLabels._Labels.Labels.SupplierDeliveryDaysHint;
			VisualApplicationFramework.CiD.AddLabel(stpGiorniConsegna, NerpLabels._Labels.Labels.SupplierDeliveryDays + ":");

			_chkGiorniConsegna = new CheckBox[7];
			// (ig + 1) % 7 maps index 0 to DayOfWeek.Monday (1) and index 6 to Sunday (7 % 7 = 0),
			// so the boxes run Monday to Sunday using the current culture's abbreviations.
			for (int ig = 0; ig < 7; ig++)
			{
				//sum start at Monday
				var day = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName((DayOfWeek)((ig + 1) % 7));
				_chkGiorniConsegna[ig] = VisualApplicationFramework.CiD.AddCheckBox(stpGiorniConsegna, "", VisualApplicationFramework.LabelDictionary.DefaultMinus, checkBoxDictionary: VisualApplicationFramework.CheckBoxDictionary.ReadOnly | VisualApplicationFramework.CheckBoxDictionary.ReadOnlyBackground);
				// Capitalises only the first character of the culture's abbreviated day name, so
				// an abbreviation such as "mon" shows as "Mon".
				_chkGiorniConsegna[ig].Content = char.ToUpper(day[0]) + day.Substring(1);
			}

			_intGiorniScorta = VisualApplicationFramework.CiD.AddIntegerUpDownBase(wrapPanel, NerpLabels._Labels.Labels.SupplierSafetyDays);
			_intGiorniScorta.Minimum = 0;
			// Safety days are limited to the range 0 to 30 in the spinner.
			_intGiorniScorta.Maximum = 30;
			_intGiorniScorta.ToolTip = NerpLabels._Labels.Labels.SupplierSafetyDaysHint;
			_txtValue = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Value);
			// Read-only: it shows the supplier's ValueAccount in currency format and is never
			// copied back in Validate.
			_txtValue.IsReadOnly = true;
			_txtImportAlias = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.ImportAlias);
				_chkImportAsPackingSlip = VisualApplicationFramework.CiD.AddCheckBox(wrapPanel, NerpLabels._Labels.Labels.ImportAsPackingSlip);


			// The combo pulls its entries from PaymentTypesProvider, which calls
			// getFilterPaymentType to build each query. Its selection is bound straight to
			// _currModel.DefaultPayment, so Validate does not copy it.
			_cmbDefaultPayment = VisualApplicationFramework.CiD.AddVirtualComboBox<PaymentTypesModel>(wrapPanel, NerpLabels._Labels.Labels.DefaultPayment, new ObjectProviders.PaymentTypesProvider(_service, getFilterPaymentType), 20, nameof(PaymentTypesModel.PaymentType), nameof(PaymentTypesModel.ID));
				VisualApplicationFramework.CiD.AddBinding(_cmbDefaultPayment, nameof(SupplierModel.DefaultPayment), ComboBox.SelectedValueProperty, _currModel);
			_dblMaxAddCost = VisualApplicationFramework.CiD.AddDoubleUpDown(wrapPanel, NerpLabels._Labels.Labels.MaxAdditionalCost);

			if (base.IsEdit)
			{
				_txtSociety.Text = _currModel.Society;
				_txtVatNumber.Text = _currModel.VatNumber;
				_txtIBAN.Text = _currModel.IBAN;
				_txtRefernt.Text = _currModel.Referent;
				_txtBank.Text = _currModel.Bank;
				_tsLeadTime.Value = new TimeSpan(_currModel.LeadTime.Ticks);
				_txtValue.Text = _currModel.ValueAccount.ToString(Common.StringFormat.LR_StringFormat.CurrencyToString);
				_txtImportAlias.Text = _currModel.ImportAlias;
				_dblMaxAddCost.Value = _currModel.AdditionaCostMaxPerc;
				_chkImportAsPackingSlip.IsChecked = _currModel.ImportAsPackingSlip;
				for (int ig = 0; ig < 7; ig++)
				{
					//sum start at Monday
					_chkGiorniConsegna[ig].IsChecked = (_currModel.DeliveryDays.GetValueOrDefault() & (1 << ig)) != 0;
				}
				_intGiorniScorta.Value = _currModel.SafetyDays;
			}

			_tabContacts = VisualApplicationFramework.CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.Contacts, (VisualApplicationFramework.TabItemDictionary)(VisualApplicationFramework.TabItemDictionary.Standard | VisualApplicationFramework.TabItemDictionary.StandardBackgroundColor | VisualApplicationFramework.TabItemDictionary.StandardForegroundColor));
			wrapPanel = VisualApplicationFramework.CiD.AddWrapPanel(_tabContacts);

			_txtEmail = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Email, labelDictionary: VisualApplicationFramework.LabelDictionary.DefaultNormal);
			_txtFax = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Fax, labelDictionary: VisualApplicationFramework.LabelDictionary.DefaultNormal);
			_txtTel = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Tel, labelDictionary: VisualApplicationFramework.LabelDictionary.DefaultNormal);
			_txtCell = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Cell, labelDictionary: VisualApplicationFramework.LabelDictionary.DefaultNormal);
			_txtWebSite = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.WebSite, labelDictionary: VisualApplicationFramework.LabelDictionary.DefaultNormal);

			if (base.IsEdit)
			{
				_txtEmail.Text = _currModel.Email;
				_txtFax.Text = _currModel.Fax;
				_txtTel.Text = _currModel.Tel;
				_txtCell.Text = _currModel.Cell;
				_txtWebSite.Text = _currModel.WebSite;
			}


			_tabLocation = VisualApplicationFramework.CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.Location, (VisualApplicationFramework.TabItemDictionary)(VisualApplicationFramework.TabItemDictionary.Standard | VisualApplicationFramework.TabItemDictionary.StandardBackgroundColor | VisualApplicationFramework.TabItemDictionary.StandardForegroundColor));
			wrapPanel = VisualApplicationFramework.CiD.AddWrapPanel(_tabLocation);

			_cmbNation = VisualApplicationFramework.CiD.AddComboBox(wrapPanel,NerpLabels._Labels.Labels.Country, VisualApplicationFramework.LabelDictionary.DefaultNormal);
			_cmbNation.IsReadOnly = true;

			var txt_btnp = VisualApplicationFramework.CiD.AddTextBoxAndButton(wrapPanel, NerpLabels._Labels.Labels.PostalCode, NerpLabels._Labels.Labels.Search_Img, VisualApplicationFramework.LabelDictionary.DefaultNormal);
			_txtPostalCode = txt_btnp.Item1;
			txt_btnp.Item2.Click += postalCodeSearch;
			_txtProvince = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Province, labelDictionary: VisualApplicationFramework.LabelDictionary.DefaultNormal);
			_txtCity = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.City, labelDictionary: VisualApplicationFramework.LabelDictionary.DefaultNormal);
			_txtAddress = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Address, labelDictionary: VisualApplicationFramework.LabelDictionary.DefaultNormal, textBoxDictionary: VisualApplicationFramework.TextBoxDictionary.MultiLine);

			if (base.IsEdit)
			{
				_txtCity.Text = _currModel.City;
				_txtAddress.Text = _currModel.Address;
				_txtPostalCode.Text = _currModel.PostalCode;
				_txtProvince.Text = _currModel.Province;
			}

			_tabOtherLocation = VisualApplicationFramework.CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.OtherLocation, (VisualApplicationFramework.TabItemDictionary)(VisualApplicationFramework.TabItemDictionary.Standard | VisualApplicationFramework.TabItemDictionary.StandardBackgroundColor | VisualApplicationFramework.TabItemDictionary.StandardForegroundColor));
			// Other locations are edited directly in the grid, and new rows come from the grid's
			// blank new-item row.
			_dtgOtherLocation = VisualApplicationFramework.CiD.AddDataGrid(_tabOtherLocation, VisualApplicationFramework.DataGridDictionary.ForSelectNoHeader);

			_dtgOtherLocation.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridTextColumnCustom(nameof(OtherLocationModel.Location),
			  NerpLabels._Labels.Labels.Location,
			  new DataGridLength(2, DataGridLengthUnitType.Star),
			   binding: System.Windows.Data.BindingMode.TwoWay));
			_dtgOtherLocation.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridTextColumnCustom(nameof(OtherLocationModel.City),
			 NerpLabels._Labels.Labels.City,
			 new DataGridLength(2, DataGridLengthUnitType.Star),
			  binding: System.Windows.Data.BindingMode.TwoWay));

			_dtgOtherLocation.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridTextColumnCustom(nameof(OtherLocationModel.Province),
			 NerpLabels._Labels.Labels.Province,
			 new DataGridLength(1, DataGridLengthUnitType.Star),
			  binding: System.Windows.Data.BindingMode.TwoWay));


			_dtgOtherLocation.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridTextColumnCustom(nameof(OtherLocationModel.Country),
			 NerpLabels._Labels.Labels.Country,
			 new DataGridLength(1, DataGridLengthUnitType.Star),
			  binding: System.Windows.Data.BindingMode.TwoWay));

			_dtgOtherLocation.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridTextColumnCustom(nameof(OtherLocationModel.PostalCode),
			 NerpLabels._Labels.Labels.PostalCode,
			 new DataGridLength(1, DataGridLengthUnitType.Star),
			  binding: System.Windows.Data.BindingMode.TwoWay));

			_dtgOtherLocation.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridTextColumnCustom(nameof(OtherLocationModel.Address),
			 NerpLabels._Labels.Labels.Address,
			 new DataGridLength(4, DataGridLengthUnitType.Star),
			  binding: System.Windows.Data.BindingMode.TwoWay));


			var delButtonCol = new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), VisualApplicationFramework.ButtonDictionary.StandardImage);
			_dtgOtherLocation.Columns.Add(delButtonCol);
			delButtonCol.OnClick += (sender, e) =>
			{
				// Deletion rebuilds ItemsSource as a new list without the selected row instead of
				// removing it in place. The placeholder check skips the grid's blank new-item row,
				// which is not an OtherLocationModel.
				if (_dtgOtherLocation.SelectedItem != null && _dtgOtherLocation.SelectedItem != CollectionView.NewItemPlaceholder)
					_dtgOtherLocation.ItemsSource = ((IEnumerable<OtherLocationModel>)_dtgOtherLocation.ItemsSource).Cast<OtherLocationModel>().Where(t => t != _dtgOtherLocation.SelectedItem).ToList();

			};

			// ToList gives the grid its own list, so added or deleted rows reach
			// _currModel.OtherLocations only when Validate writes them back. OtherLocationModel is
			// a reference type, however, so cell edits change the shared row objects at once.
			_dtgOtherLocation.ItemsSource = _currModel.OtherLocations.ToList();

			_dtgOtherLocation.InitializingNewItem += (sender, e) =>
			{
				// Each new row gets the current supplier's ID, which is still 0 for a new
				// supplier, and defaults to country "IT".
				if ((e.NewItem as OtherLocationModel) is { } cp)
				{
					cp.SuppID = _currModel.ID;
					cp.Country = "IT";
				}

			};
			_dtgOtherLocation.KeyDown += dtgLine_KeyDown;

			_tabRebilling = VisualApplicationFramework.CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.Rebilling, (VisualApplicationFramework.TabItemDictionary)(VisualApplicationFramework.TabItemDictionary.Standard | VisualApplicationFramework.TabItemDictionary.StandardBackgroundColor | VisualApplicationFramework.TabItemDictionary.StandardForegroundColor));
			wrapPanel = VisualApplicationFramework.CiD.AddWrapPanel(_tabRebilling);

			_chkRebilling = VisualApplicationFramework.CiD.AddCheckBox(wrapPanel, NerpLabels._Labels.Labels.Rebilling, labelDictionary: VisualApplicationFramework.LabelDictionary.DefaultNormal);
			_txtRebillingNo = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.RebillingNo, labelDictionary: VisualApplicationFramework.LabelDictionary.DefaultNormal);
			_cmbRebillingFor = VisualApplicationFramework.CiD.AddComboBox(wrapPanel, NerpLabels._Labels.Labels.Rebilling_For, labelDictionary: VisualApplicationFramework.LabelDictionary.DefaultNormal);

			// The supplier being edited is removed from the list so it cannot be chosen as its own
			// rebilling target. This filter runs only for an existing supplier.
			var suppliers = _service.GetSuppliers(new Common.Model.Filter.SuppliersFilter()).ToList();
			if (_currModel.ID != 0)
			{
				suppliers = suppliers.Where(s => s.ID != _currModel.ID).ToList();
			}

			// The combo's value is the supplier ID and its text is Society, which is why Validate
			// converts SelectedValue to a long.
			VisualApplicationFramework.CiD.AddSource(_cmbRebillingFor, suppliers, nameof(SupplierModel.ID), nameof(SupplierModel.Society));

			if (base.IsEdit)
			{
				_chkRebilling.IsChecked = _currModel.Rebilling;
				_txtRebillingNo.Text = _currModel.RebillingNo;
				_cmbRebillingFor.SelectedValue = _currModel.RebillingForId;
			}


			// The server-map tab is drawn only when the logged-in token's server type is Master,
			// while Validate calls SetServerMap in every case.
			if (Common.GlobalProperties.GlobalProperty.Instance().Token.ServerType == Common.Enum.ServerType.Master)
			{
				var servers = _service.GetServerSlaves(new Common.Model.Filter.ServerSlaveFilter() { All = true });
				DrawingTabServerMap(servers, _currModel);
			}


		}


		/// <summary>
		/// F1 in the other-locations grid opens a single-selection supplier discovery dialog. When
		/// the user confirms, the chosen supplier's society, address, city, country, postal code
		/// and province are copied into the selected row. Handled is set first, so F1 is consumed
		/// even when no row is selected or the dialog is cancelled. Exceptions are logged and not
		/// shown to the user.
		/// </summary>
		private void dtgLine_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.Key == Key.F1)
				{
					e.Handled = true;
					if (sender is DataGrid dg)
						if (_dtgOtherLocation.SelectedItem is OtherLocationModel ol)
						{
							var discol = new ClientModule.CS_ObjectProviders.Discovery.DiscoverySupplier(SelectionMode.Single, _client, null);
							discol.ShowDialog();
							if (discol.DialogResult.GetValueOrDefault())
							{
								var ldv = discol.SelectedItem;
								if (ldv != null)
								{
									ol.SuppID = _currModel.ID;
									ol.Location = ldv.Society;
									ol.Address = ldv.Address;
									ol.City = ldv.City;
								
									ol.Country = ldv.Country;
									ol.PostalCode = ldv.PostalCode;
									ol.Province = ldv.Province;
									ol.DataChanged();
								}
							}
						}


				}

			}
			catch (Exception ex)
			{
				Common.Helper.Logger.Error(ex);
			}
		}


		/// <summary>
		/// Only a code of exactly five characters is looked up. Any other length, or a code with no
		/// matches, ends with the invalid-postal-code popup. When matches exist, the user picks a
		/// city in a popup combo, and confirming copies city, code, nation and province from that
		/// row. The return after the popup skips the error message even when the user cancels.
		/// </summary>
		void postalCodeSearch(object sender, RoutedEventArgs e)
		{
			if (_txtPostalCode.Text.Length == 5)
			{
				var caps = _service.GetCaps(new Common.Model.Filter.CapTableFilter() { CAP = _txtPostalCode.Text });
				if (caps != null && caps.Length > 0)
				{
					var p = new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Question, NerpLabels._Labels.Labels.SelectCity) { ControlWrapPanelVisibility = Visibility.Visible };
					var cmb = VisualApplicationFramework.CiD.AddComboBox(p.ControlWrapPanel, NerpLabels._Labels.Labels.City);

					// City serves as both value and display text, so SelectedItem is read below to
					// get the full row, including province and nation.
					VisualApplicationFramework.CiD.AddSource(cmb, caps, nameof(CapTableModel.City), nameof(CapTableModel.City));
					p.ShowEx();

					if (p.DialogResult.GetValueOrDefault())
					{
						var cap = cmb.SelectedItem as CapTableModel;
						if (cap != null)
						{
							_txtCity.Text = cap.City;
							_txtPostalCode.Text = cap.CAP;
							_cmbNation.SelectedValue = cap.Nation;
							_txtProvince.Text = cap.Province;
						}
					}
					return;
				}

			}

			new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Error, NerpLabels._Labels.Labels.PostalCodeNotValid).ShowEx();

		}
		/// <summary>
		/// The IBAN is checked through BusinessHelper.ValidateBankAccount, and an empty field goes
		/// straight to the invalid message.
		/// </summary>
		void ibanCheck(object sender, RoutedEventArgs e)
		{

			if (!_txtIBAN.Text.IsNullOrEmpties() && BusinessHelper.ValidateBankAccount(_txtIBAN.Text))
			{
				new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Info, NerpLabels._Labels.Labels.IbanValid).ShowEx();
			}
			else
			{
				new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Error, NerpLabels._Labels.Labels.IbanNotValid).ShowEx();
			}

		}
		/// <summary>
		/// An empty VAT number does nothing. On a valid result, the society, address, postal code,
		/// city and province fields are overwritten with the returned data, replacing whatever the
		/// user typed.
		/// </summary>
		void vatNumberCheck(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!_txtVatNumber.Text.IsNullOrEmpties())
				{
					// Uses the country selected at that moment. If no country is selected yet,
					// SelectedValue is null and ToString throws; the catch logs the exception and
					// no popup appears.
					var nation = _cmbNation.SelectedValue.ToString();
					var vatModel = BusinessHelper.ValidateVatNumber(_txtVatNumber.Text, nation);

					if (vatModel.Valid)
					{

						new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Info, NerpLabels._Labels.Labels.VatNumberValid).ShowEx();
						_txtSociety.Text = vatModel.Society;
						_txtAddress.Text = vatModel.Address;
						_txtPostalCode.Text = vatModel.PostalCode;
						_txtCity.Text = vatModel.City;
						_txtProvince.Text = vatModel.Province;
					
					}
					else
					{
						new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Error, NerpLabels._Labels.Labels.VatNumberNotValid).ShowEx();
					}
				}

			}
			catch (Exception ex)
			{
				Common.Helper.Logger.Error(ex);
			}
		}

		#endregion " Ancestral Wizard "

		#region " Validazione STEP Wizard "

		/// <summary>
		/// Both navigation overrides return null, so this page links to no further step in either
		/// direction.
		/// </summary>
		public override VisualApplicationFramework.AncestralStepWizard GetNextStepPage()
		{
			return null;
		}
		public override VisualApplicationFramework.AncestralStepWizard GetPreviousStepPage()
		{
			return null;
		}

		/// <summary>
		/// Stops at the first failed check, shows an error popup and returns false. Control values
		/// are copied only after both checks pass. Because _currModel is the caller's own instance,
		/// fields already written stay changed if a later step throws and the catch returns false.
		/// </summary>
		public override bool Validate()
		{
			try
			{
				if (_txtSociety.Text.IsNullOrEmpties())
				{
					new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Error, NerpLabels._Labels.Labels.SocietyNotValid).ShowEx();
					return false;
				}

				if (!validatOtherLocations())
				{
					new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Error, NerpLabels._Labels.Labels.OtherLocationsNotValid).ShowEx();
					return false;
				}
				// Replaces the model's array with the grid's current list, so rows added or
				// deleted in the grid take effect here.
				_currModel.OtherLocations = ((IEnumerable<OtherLocationModel>)_dtgOtherLocation.ItemsSource).ToArray();

				_currModel.Society = _txtSociety.Text;
				_currModel.VatNumber = _txtVatNumber.Text;

				_currModel.IBAN = _txtIBAN.Text;
				_currModel.Referent = _txtRefernt.Text;
				_currModel.Bank = _txtBank.Text;
				// A cleared spinner has no value and stores a zero lead time.
				_currModel.LeadTime = new TimeSpan(_tsLeadTime.Value.HasValue ? _tsLeadTime.Value.Value.Ticks : 0);

				_currModel.ImportAlias = _txtImportAlias.Text;
				_currModel.Email = _txtEmail.Text;
				_currModel.Fax = _txtFax.Text;
				_currModel.Tel = _txtTel.Text;
				_currModel.Cell = _txtCell.Text;
				_currModel.WebSite = _txtWebSite.Text;

				// Uses the null-conditional operator because the combo can still be unselected if
				// the nation list has not loaded.
				_currModel.Country = _cmbNation.SelectedValue?.ToString();
				_currModel.City = _txtCity.Text;
				_currModel.Province = _txtProvince.Text;
				_currModel.Address = _txtAddress.Text;
				_currModel.PostalCode = _txtPostalCode.Text;


				_currModel.Rebilling = _chkRebilling.IsChecked.GetValueOrDefault();
				_currModel.RebillingNo = _txtRebillingNo.Text;
				_currModel.RebillingForId = _cmbRebillingFor.SelectedValue.ToLong();



				_currModel.AdditionaCostMaxPerc = _dblMaxAddCost.Value;
				_currModel.ImportAsPackingSlip = _chkImportAsPackingSlip.IsChecked.GetValueOrDefault();

				// Packs the day checkboxes back into the mask, with box ig setting bit ig, so
				// Monday and Friday give 1 | 16 = 17. When no day is checked, null is stored
				// instead of 0, which the load path reads back as all boxes clear.
				var gg_consegna = 0;
				for (int ig = 0; ig < 7; ig++)
				{
					if (_chkGiorniConsegna[ig].IsChecked.GetValueOrDefault())
						gg_consegna |= (1 << ig);
				}
				_currModel.DeliveryDays = gg_consegna == 0 ? null : gg_consegna;
				_currModel.SafetyDays = _intGiorniScorta.Value;


				// The change is stamped with the current global user and the local time.
				_currModel.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
				_currModel.UpdateDate = DateTime.Now;

				base.SetServerMap(_currModel);


				// The model becomes the wizard's result only after every copied field, the change
				// stamp and the server map have been set.
				ModelResult = _currModel;
				(PageWizard as VisualApplicationFramework.PageWizard).RefreshView = true;

				return true;
			}
			catch (Exception ex)
			{
				Common.Helper.Logger.Error(ex);
				return false;
			}
		}
		#endregion " Validazione STEP Wizard "

		#region " Object provider BindingBox "
		/// <summary>
		/// The provider that calls this method is created before AddVirtualComboBox returns, so
		/// _cmbDefaultPayment may still be null when this runs; an empty filter is returned then.
		/// Otherwise the typed text narrows the list of payment types.
		/// </summary>
		private Common.Model.Filter.PaymentTypeFilter getFilterPaymentType()
		{
			var f = new Common.Model.Filter.PaymentTypeFilter();
			if (_cmbDefaultPayment != null)
				f.PaymentType = _cmbDefaultPayment.Text;
			return f;
		}



		#endregion " Object provider BindingBox "

		#region " Private " 

		private bool validatOtherLocations()
		{
			return true;

		}
		#endregion " Private "
	}
}
