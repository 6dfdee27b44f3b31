/*
 * Edits one gift card in a single-step wizard. Drawing builds a General tab whose controls are
 * bound to the model, and a Transactions tab that lists the model's transactions in a grid. After
 * load, customers are fetched on a background task, and the customer combo box is filled and bound
 * on the UI thread. Validate checks the card code and amount, stamps the update user and time, and
 * hands the model back through ModelResult. A button column in the grid opens the selected sell
 * ticket in a modal window, or brings forward a window already open under the same name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Client.Services;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.StringFormat;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using Microsoft.Win32;
using CynerenLabels._Labels;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Client.Modules._Documents.Wizard;

namespace Client.Modules._GiftCards
{
    /// <summary>
    /// Wizard pour l'ajout/modification d'un bon d'achat
    /// </summary>
    public partial class Wizard_GiftCard : AncestralStepWizard
    {
        #region Variables Globales

        /// <summary>
        /// Bound two-way to CardCode and Info. Validate reads _txtCardCode.Text directly rather
        /// than the model property.
        /// </summary>
        private TextBox _txtCardCode;
        private TextBox _txtInfo;

        /// <summary>
        /// Empty while Drawing runs. Its items and SelectedValue binding are only added in
        /// AfterLoad, and only when the service returns at least one customer.
        /// </summary>
        private ComboBox _cmbCustomer;

        /// <summary>
        /// Amount is editable. Spent and Residual are read-only and bound one-way, so they only
        /// show values held by the model.
        /// </summary>
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblAmount;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblResidual;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblSpent;

        /// <summary>
        /// Both are disabled and bound one-way: they display the model's Closed and Expired flags
        /// but cannot change them.
        /// </summary>
        private CheckBox _chkClosed;
        private CheckBox _chkExpired;

        /// <summary>
        /// The validity dates are bound two-way to ValidityFrom and ValidityTo on the model.
        /// </summary>
        private DatePicker _dtpValidityFrom;
        private DatePicker _dtpValidityTo;
        private DatePicker _dtpCreatedDate;
        private DatePicker _dtpUpdateDate;

        /// <summary>
        /// The same instance passed to the constructor. Every binding targets it and Validate
        /// returns it as ModelResult, so edits land in the caller's object.
        /// </summary>
        private GiftCardsModel _currModel;

        /// <summary>
        /// Rows are expected to be DocumentLinesModel items; btnGoTicket_OnClick casts the selected
        /// row to that type.
        /// </summary>
        private DataGrid _dtgTransactions;

        //Service
        private Service _service;
        /// <summary>
        /// Kept only to pass on to the ticket window opened from the grid.
        /// </summary>
        private CR_ClientManagerService.ClientManagerService _client;

        private TabItem _tabGeneral;
        private TabItem _tabTransactions;
        #endregion
        /// <summary>
        /// Constructeur de la fenêtre
        /// </summary>
        /// <param name="model">Model à afficher</param>
        /// <param name="title">Titre de la fenêtre</param>
        public Wizard_GiftCard(GiftCardsModel model, string title, Service service, CR_ClientManagerService.ClientManagerService client)
            : base(model, title, VisualApplicationFramework.Wizard.StepType.Ok | (model.ID == 0 ? VisualApplicationFramework.Wizard.StepType.Aucun : VisualApplicationFramework.Wizard.StepType.Divers)) //StepType : 0 (Aucun) / Wizard.StepType.Ok (Uniquement le bouton Ok)/ StepType.Suivant (Bouton Ok + Suivant) /StepType.Précédent (Bouton ok + Précédent/ StepType.Suivant | StepType.Précédent (Bouton Ok+ Suivant + Précédent)
        {
            // The base constructor receives StepType.Ok combined with Aucun for a new card (ID 0),
            // or with Divers for an existing one.
            InitializeComponent();
            _service = service;
            _client = client;
            _currModel = model;
        }

        #region Creation Formulaire
        /// <summary>
        /// Permet de dessiner l'interface 
        /// </summary>
        protected override void Drawing()
        {
            // The tab control is stored in the inherited _tab field and becomes the whole content
            // of the page.
            _tab = CiD.AddTabControl(null, TabControlDictionary.NoPrintElementOrExport); //tabControl
            this.Content = _tab;

            //Tab général
            _tabGeneral = CiD.AddTabItem(_tab, Labels.General, TabItemDictionary.NoPrintElementOrExport); //tab item général

            WrapPanel wrap = CiD.AddWrapPanel(_tabGeneral, WrapPanelDictionary.FourColOneRow); //wrap panel
            _txtCardCode = CiD.AddTextBox(wrap, Labels.CardCode, TextBoxDictionary.Default, LabelDictionary.Normal);
            // Two-way binding writes the typed code straight into _currModel.CardCode.
            CiD.AddBinding(_txtCardCode, "CardCode", TextBox.TextProperty, _currModel, BindingMode.TwoWay);

            // Left without items or binding here; AfterLoad adds both once customers are loaded.
            _cmbCustomer = CiD.AddComboBox(wrap, Labels.Customer, LabelDictionary.Normal);

            _dblAmount = CiD.AddDoubleUpDown(wrap, Labels.Amount, DoubleUpDownDictionary.BigCurrencyCode, LabelDictionary.Normal);
            CiD.AddBinding(_dblAmount, "Amount", Xceed.Wpf.Toolkit.DoubleUpDown.ValueProperty, _currModel, BindingMode.TwoWay);

            _dblSpent = CiD.AddDoubleUpDown(wrap, Labels.Spent, DoubleUpDownDictionary.BigCurrencyCode, LabelDictionary.Normal);
            // IsReadOnly combined with a OneWay binding keeps the spent total display-only.
            _dblSpent.IsReadOnly = true;
            CiD.AddBinding(_dblSpent, "Spent", Xceed.Wpf.Toolkit.DoubleUpDown.ValueProperty, _currModel, BindingMode.OneWay);

            _dblResidual = CiD.AddDoubleUpDown(wrap, Labels.Residual, DoubleUpDownDictionary.BigCurrencyCode, LabelDictionary.Normal);
            _dblResidual.IsReadOnly = true;
            CiD.AddBinding(_dblResidual, "Residual", Xceed.Wpf.Toolkit.DoubleUpDown.ValueProperty, _currModel, BindingMode.OneWay);

            _dtpValidityFrom = CiD.AddDatePicker(wrap, Labels.ValidityFrom, LabelDictionary.Normal);
            CiD.AddBinding(_dtpValidityFrom, "ValidityFrom", DatePicker.SelectedDateProperty, _currModel, BindingMode.TwoWay);

            _dtpValidityTo = CiD.AddDatePicker(wrap, Labels.ValidityTo, LabelDictionary.Normal);
            CiD.AddBinding(_dtpValidityTo, "ValidityTo", DatePicker.SelectedDateProperty, _currModel, BindingMode.TwoWay);

            _chkExpired = CiD.AddCheckBox(wrap, Labels.Expired, LabelDictionary.Normal, CheckBoxDictionary.Default, true);
            _chkExpired.IsEnabled = false;
            CiD.AddBinding(_chkExpired, "Expired", System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, _currModel, BindingMode.OneWay);

            _chkClosed = CiD.AddCheckBox(wrap, Labels.Closed, LabelDictionary.Normal, CheckBoxDictionary.Default, true);
            _chkClosed.IsEnabled = false;
            CiD.AddBinding(_chkClosed, "Closed", System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, _currModel, BindingMode.OneWay);

            _txtInfo = CiD.AddTextBox(wrap, Labels.Info, TextBoxDictionary.Default, LabelDictionary.Normal);
            CiD.AddBinding(_txtInfo, "Info", TextBox.TextProperty, _currModel, BindingMode.TwoWay);

            //Tab transactions
            _tabTransactions = CiD.AddTabItem(_tab, Labels.Transactions, TabItemDictionary.NoPrintElementOrExport); //tab item transactions
            // The second tab holds only the transactions grid.
            _dtgTransactions = CiD.AddDataGrid(_tabTransactions, DataGridDictionary.For_AncestralListe);

            // Each column binds by property name to the row; the equal 4-star widths split the
            // grid evenly among the five text columns.
            _dtgTransactions.Columns.Add(new DataGridTextColumnCustom("TicketDateTime", Labels.Date, new DataGridLength(4, DataGridLengthUnitType.Star), "", true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));

            _dtgTransactions.Columns.Add(new DataGridTextColumnCustom("TicketNo", Labels.TicketNo, new DataGridLength(4, DataGridLengthUnitType.Star), "", true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));

            _dtgTransactions.Columns.Add(new DataGridTextColumnCustom("_cashName", Labels.CashBarrier, new DataGridLength(4, DataGridLengthUnitType.Star), "", true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));

            // Total and fidelity payment are shown through the shared currency format string.
            _dtgTransactions.Columns.Add(new DataGridTextColumnCustom("TotalLineVat", Labels.Total, new DataGridLength(4, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyToString, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));

            _dtgTransactions.Columns.Add(new DataGridTextColumnCustom("PaymentFidelity", Labels.PaymentFidelity, new DataGridLength(4, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyToString, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));

            // A 50-pixel button column; its click opens the ticket of the selected row.
            var btn1 = new DataGridColumnButtonCustom(Labels.TicketsDiscovery_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.VisuOrLookFile, false);
            _dtgTransactions.Columns.Add(btn1);
            btn1.OnClick += btnGoTicket_OnClick;

            // The grid shows the model's Transactions collection directly.
            _dtgTransactions.ItemsSource = _currModel.Transactions;
        }
        #endregion

        /// <summary>
        /// Opens the sell ticket behind the selected transaction. It passes through
        /// ShowWindowsAsDialog, so a second request under the same window name focuses the existing
        /// window.
        /// </summary>
        private void btnGoTicket_OnClick(object sender, RoutedEventArgs e)
        {
            // NewItemPlaceholder is the blank new-row entry a DataGrid can show; it is not a model
            // and is skipped.
            if (_dtgTransactions.SelectedItem != null && _dtgTransactions.SelectedItem != CollectionView.NewItemPlaceholder)
            {
                var m = _dtgTransactions.SelectedItem as DocumentLinesModel;
                if (m != null)
                {
                    // Only SellCashBarrierTicket lines open a window; other line types do nothing.
                    if (m.DocLineType == Common.Enum.DocumentLineType.SellCashBarrierTicket)
                    {
                        // Fetches the ticket by the line's ID, then passes its header, lines,
                        // title, icon, client and service to Wizard_SellCashBarrierTicket under a
                        // fixed window name.
                        var ticket = _service.GetSellCashTicket(m.ID);
                        ShowWindowsAsDialog(typeof(Wizard_SellCashBarrierTicket), "Wizard_SellCashBarrierTicket_Dialog", WindowsDictionary.DetailsWithoutSaveButton, ticket.TicketHeader, ticket.TicketLines, Labels.SellTicket, Labels.SellCashBarrier_Img.ToBitmap(), _client, _service);
                    }
                }
            }
        }

        #region OpenWindowss
        /// <summary>
        /// Permet d'ouvrir la fenêtre en gérant la taille minimum des fenêtres.
        /// </summary>
        /// <param name="page">Page</param>
        /// <param name="namePage">Nom de la page</param>
        /// <param name="windowsDictionary">Style de la fenêtre</param>
        /// <param name="parameter">Parametres</param>
        public void ShowWindowsAsDialog(Type page, string namePage, VisualApplicationFramework.WindowsDictionary windowsDictionary, params object[] parameter)
        {
            try
            {
                // Shared registry of open windows keyed by name; a present key means that window
                // is already open.
                var openedPages = GlobalProperty.Instance().OpenWindows;

                if (openedPages.ContainsKey(namePage)) //si la page est déjà ouverte on la passe en premier plan.
                {
                    var pageOpen = openedPages[namePage];
                    // A minimized window is maximized, not restored to its earlier size, before it
                    // gets focus.
                    if (pageOpen.WindowState == WindowState.Minimized)
                    {
                        pageOpen.WindowState = WindowState.Maximized;
                    }
                    pageOpen.Focus();
                }
                else //sinon : on l'ajoute et on l'ouvre
                {
                    // The page name is put first, so the target constructor receives (namePage,
                    // parameter...). For the ticket window that makes seven arguments: name,
                    // header, lines, title, image, client and service.
                    var listparam = new List<object>();
                    listparam.Add(namePage);
                    listparam.AddRange(parameter);

                    // Activator picks the constructor matching that argument list. If the result
                    // is not a PageAncestral, Screen is null and the next line throws into the
                    // catch below.
                    PageAncestral Screen = Activator.CreateInstance(page, listparam.ToArray()) as PageAncestral;
                    Screen.IsDialog = true;
                    Screen.Style = CiD.GetStyle(windowsDictionary.ToString());

                    // Registered before ShowDialog, which blocks until the dialog is closed.
                    openedPages.Add(namePage, Screen);
                    Screen.AfterLoadManually();
                    Screen.ShowDialog();
                }
            }
            catch (Exception e)
            {
                // Any failure, such as no matching constructor or a failing step while showing the
                // window, is logged, and no window is shown.
                Logger.Error(e);
            }
        }
        #endregion

        #region Navigation
        /// <summary>
        /// Aucune étape suivante
        /// </summary>
        public override AncestralStepWizard GetNextStepPage()
        {
            // Single-step wizard: null means there is no next page.
            return null;
        }

        /// <summary>
        /// Aucune étape précédente
        /// </summary>
        public override AncestralStepWizard GetPreviousStepPage()
        {
            // Likewise, null means there is no previous page.
            return null;
        }
        #endregion

        #region Validate
        /// <summary>
        /// Valide la création d'un model
        /// <para> - Si le model à une création ou modification valide alors retourne le model dans var <see cref="AncestralStepWizard.ModelResult"/> </para> 
        /// </summary>
        /// <returns>true si operation valide</returns>
        public override bool Validate()
        {
            try
            {
                // The card code is rejected when IsNullOrEmpties reports it or when it is longer
                // than 50 characters; 50 characters pass and 51 fail.
                if (_txtCardCode.Text.IsNullOrEmpties() || _txtCardCode.Text.Length > 50)
                {
                    if (_txtCardCode.Text.IsNullOrEmpties() || _txtCardCode.Text.Length > 50)
                    {
                        new PopUp(TypePopUp.Attention, Labels.CardCodeNotValid).ShowEx();
                        return false;
                    }
                }
                // The control value is nullable. An empty field or any value at or below zero is
                // refused, while 0.01 passes.
                if (_dblAmount.Value == null || _dblAmount.Value <= 0)
                {
                    new PopUp(TypePopUp.Attention, Labels.AmountMustBeMajorOfZero).ShowEx();
                    return false;
                }

                    // Reached only after both checks pass. The audit fields take the current user
                    // and local time, and the edited model becomes ModelResult.
                    _currModel.UpdateBy = GlobalProperty.Instance().User;
                    _currModel.UpdateDate = DateTime.Now;
                    ModelResult = _currModel;

                    ((PageWizard)PageWizard).RefreshView = true;

                // True tells the wizard that the result may be accepted.
                return true;
            }
            catch (Exception e)
            {
                // An exception counts as failed validation, so the wizard does not accept the
                // result.
                Logger.Error(e);
                return false;
            }
        }
        #endregion

        #region Chargement Page
        /// <summary>
        /// Fonction permettant d'effectuer des taches après chargement de la fenetre
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">EventArgs</param>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            // The base load runs first, before focus and loading are handled here.
            base.AfterLoad(sender, e);

            //Focus sur le name
            _txtCardCode.Focus();

            // Customers load off the UI thread, so the page appears without waiting for the
            // service.
            Task.Run(() =>
            {
                try
                {
                    // The All filter requests every customer, not a filtered subset.
                    CustomerModel[] customers = _service.GetCustomers(new CustomersFilter() { All = true });
                    // With an empty array the combo box is neither filled nor bound, and
                    // CustomerID on the model is left untouched.
                    if (customers.Any())
                    {
                        // Controls may only be changed on the UI thread. Dispatcher?. skips the
                        // update when there is no dispatcher.
                        Dispatcher?.Invoke(() =>
                        {
                            try
                            {
                                CiD.AddSource(_cmbCustomer, customers, "ID", "Customer");
                                // The binding comes after the items source, so SelectedValue can
                                // match the model's CustomerID against the loaded IDs.
                                CiD.AddBinding(_cmbCustomer, "CustomerID", ComboBox.SelectedValueProperty, _currModel, BindingMode.TwoWay);
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(ex);
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Service errors are only logged; the page stays usable with an empty customer
                    // list.
                    Logger.Error(ex);
                }
            });
        }
        #endregion
    }
}
