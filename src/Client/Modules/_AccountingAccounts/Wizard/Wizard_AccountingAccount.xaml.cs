/*
 * Builds a one-tab form for editing an accounting account inside a step wizard. The form fills its
 * controls from the model given to the constructor and writes them back into that same model on
 * validation. Drawing decides which controls are enabled from whether the record already has an ID
 * and whether it is a sub-account. Validate checks the name and short code, copies the inputs plus
 * the updating user and time onto the model, and exposes it through ModelResult. Both
 * step-navigation overrides return null, so the wizard has this single page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common;
using Common.GlobalProperties;
using Common.Model;
using Common.StringFormat;
using Microsoft.Win32;
using CynerenLabels._Labels;
using Client.Modules._AccountingAccounts.Wizard;
using Xceed.Wpf.Toolkit;
using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using _Labels = CynerenLabels._Labels.Labels;

namespace Client.Modules._AccountingAccounts.Wizard {
	public partial class Wizard_AccountingAccount : AncestralStepWizard {
		TextBox                 _txtAccountingAccount;
		TextBox                 _txtAccountingAccountShort;
		TextBox                 _txtValue;
		TextBox                 _txtDescription;
		ComboBox                _cmbMainAccount;
		CheckBox                _ckhIsSubAccountingAccount;
		AccountingAccountsModel currAccountingAccounts;
		AccountingAccountsModel[] _mainAccounts;
		#region Tab
		TabControl _tab;
		TabItem    _tabGeneral;
		#endregion

		public Wizard_AccountingAccount(AccountingAccountsModel accountingAccountsModel, string title, AccountingAccountsModel[] mainAccount) : base(accountingAccountsModel, title, StepType.WIZARD_ACCOUNTING_ACCOUNTING) {
			InitializeComponent();
			currAccountingAccounts = accountingAccountsModel;
			_mainAccounts = mainAccount;
			// Drawing reads both the model and the main-account list, so they are stored before it
			// runs.
			Drawing();
		}

		protected override void Drawing() {
			_tab = CiD.AddTabControl(null, TabControlDictionary.INSTANCE);
			this.Content = _tab;

			_tabGeneral = CiD.AddTabItem(_tab, _Labels.General, TabItemDictionary.INSTANCE);

			WrapPanel wrapPanelGeneric = CiD.AddWrapPanel(_tabGeneral, WrapPanelDictionary.INSTANCE);
			_txtAccountingAccount = CiD.AddTextBox(wrapPanelGeneric, _Labels.AccountingAccounts, TextBoxDictionary.INSTANCE, LabelDictionary.INSTANCE);
			_txtAccountingAccountShort = CiD.AddTextBox(wrapPanelGeneric, _Labels.AccountingAccountShort, TextBoxDictionary.INSTANCE, LabelDictionary.INSTANCE);
			_txtDescription = CiD.AddTextBox(wrapPanelGeneric, _Labels.Description, TextBoxDictionary.INSTANCE, LabelDictionary.INSTANCE);
			_ckhIsSubAccountingAccount = CiD.AddCheckBox(wrapPanelGeneric, _Labels.IsSubAccount, LabelDictionary.INSTANCE);
			_cmbMainAccount = CiD.AddComboBox(wrapPanelGeneric, _Labels.MainAccount, LabelDictionary.INSTANCE); 			
			CiD.AddSource(_cmbMainAccount, _mainAccounts, "ID", "AccountingAccount");

			// A saved record (ID above zero) cannot change between main account and sub-account,
			// so its flag is locked.
			if (currAccountingAccounts.ID > 0) {
				_ckhIsSubAccountingAccount.IsEnabled = false;
			}
			// The main-account picker is editable only for a sub-account; a new record starts
			// with it disabled until the sub-account flag is ticked.
			if (currAccountingAccounts.ID == 0 || (currAccountingAccounts.ID > 0 && !currAccountingAccounts.IsSubAccount)) {
				_cmbMainAccount.IsEnabled = false;
			}
			// Only new records react to the flag. A saved sub-account keeps the picker enabled,
			// and a saved main account keeps it disabled, as set above.
			if (currAccountingAccounts.ID == 0) {
				_ckhIsSubAccountingAccount.Checked += (s, e) => _cmbMainAccount.IsEnabled = true;
				_ckhIsSubAccountingAccount.Unchecked += (s, e) => _cmbMainAccount.IsEnabled = false;
			}
			_txtAccountingAccount.Text = currAccountingAccounts.AccountingAccount;
			_txtAccountingAccountShort.Text = currAccountingAccounts.AccountingAccountShort;
			_txtDescription.Text = currAccountingAccounts.Description;
			_ckhIsSubAccountingAccount.IsChecked = currAccountingAccounts.IsSubAccount;
			// SelectedValue is matched against the ID member bound to the combo above.
			_cmbMainAccount.SelectedValue = currAccountingAccounts.MainAccountID;
			// The read-only Value box is added only for records loaded as main accounts, after the
			// other controls, so it sits last in the wrap panel. Otherwise _txtValue stays null,
			// and Validate never reads it.
			if (!currAccountingAccounts.IsSubAccount) {
				_txtValue = CiD.AddTextBox(wrapPanelGeneric, _Labels.Value, TextBoxDictionary.INSTANCE, LabelDictionary.INSTANCE);
				_txtValue.IsEnabled = false;
				_txtValue.Text = currAccountingAccounts.Value.ToString();
			}

		}
		public override AncestralStepWizard GetNextStepPage() {
			return null;
		}
		public override AncestralStepWizard GetPreviousStepPage() {
			return null;
		}
		public override bool Validate() {
			if (string.IsNullOrEmpty(_txtAccountingAccount.Text)) {
				new PopUp(TypePopUp.ALERT, _Labels.AccountingAccountNameNotValid, null).ShowEx();
				return false;
			}
			// The short code must be 1 to 10 characters long; an 11-character code such as
			// "ABCDEFGHIJK" is rejected.
			if (string.IsNullOrEmpty(_txtAccountingAccountShort.Text) || _txtAccountingAccountShort.Text.Length > 10) {
				new PopUp(TypePopUp.ALERT, _Labels.AccountingAccountShortNotValid, null).ShowEx();
				return false;
			}
			// The model is written only after both checks pass, so a rejected form leaves it
			// unchanged.
			currAccountingAccounts.AccountingAccount = _txtAccountingAccount.Text;
			currAccountingAccounts.AccountingAccountShort = _txtAccountingAccountShort.Text;
			currAccountingAccounts.Description = _txtDescription.Text;
			currAccountingAccounts.IsSubAccount = _ckhIsSubAccountingAccount.IsChecked ?? false;
			// An empty selection is stored as 0. Otherwise the selected ID is unboxed as long.
			currAccountingAccounts.MainAccountID = _cmbMainAccount.SelectedValue == null ? 0 : (long)_cmbMainAccount.SelectedValue;
			currAccountingAccounts.UpdateBy = GlobalProperty.Instance().User;
			currAccountingAccounts.UpdateDate = DateTime.Now;
			// ModelResult is the same instance the caller passed in, so the caller's object
			// already holds the edits.
			ModelResult = currAccountingAccounts;
			(PageWizard as PageWizard).RefreshView = true;
			return true;
		}

	}
}
