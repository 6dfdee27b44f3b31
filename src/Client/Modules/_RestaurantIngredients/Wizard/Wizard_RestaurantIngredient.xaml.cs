/*
 * Edits one restaurant ingredient model on a single wizard page. Drawing builds the controls and,
 * when editing, fills them from the model. AfterLoad gives a model with no code a code from the
 * default series on a background task. Validate copies the controls back into the model and
 * publishes it as ModelResult. Every handler shares the same model: item search and clear write
 * the item fields into it directly, then call updateItemDisplay to sync the quantity and
 * material-type controls. A code taken from a series stores its NumerationID, and editing the code
 * by hand asks before dropping that link.
 */
using ClientModule.CS_ObjectProviders.Discovery;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Documents;
using Common.Service.ServiceModel.Numerations.Response;
using CR_ClientManagerService;
using _Labels = NerpLabels._Labels.Labels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Wizard;


namespace Client.Modules._RestaurantIngredients.Wizard
{
    /// <summary>
    /// Interaction logic for Wizard_RestaurantIngredient.xaml
    /// </summary>
    public partial class Wizard_RestaurantIngredient : AncestralStepWizard
    {
        private Services.Service _service;
        private ClientManagerService _client;
        private RestaurantIngredientModel _currModel;

        private System.Windows.Controls.TabItem _tabGeneral;
        private System.Windows.Controls.TextBox _txtCode;
        private System.Windows.Controls.TextBox _txtIngredient;
        private System.Windows.Controls.TextBox _txtDescription;
        private System.Windows.Controls.TextBox _txtItem;
        private CheckBox _chkEnabled;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblAddPrice;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblRemoveDiscount;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblQuantity;
		private System.Windows.Controls.ComboBox _cmbMaterialType;
		private ButtonCust _btnSelectItem;
        private ButtonCust _btnClearItem;
        private ButtonCust _btnGetNewItemCode;


        /// <summary>
        /// A new model (ID 0) gets StepType.Normal only, and an existing one also gets
        /// StepType.Page. The model, service and client are kept for the handlers below.
        /// </summary>
        public Wizard_RestaurantIngredient(RestaurantIngredientModel model, string title, Services.Service service, ClientManagerService client)
            : base(model, title, StepType.Normal | (model.ID == 0 ? StepType.None : StepType.Page))
        {
            this.InitializeComponent();

            this._currModel = model;
            this._service = service;
            _client = client;
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            _txtIngredient.Focus();
            // The numeration lookup runs off the UI thread. Model fields are set on the worker,
            // but the code text box is written through the Dispatcher.
            System.Threading.Tasks.Task.Run(() =>
            {
                bool change = false;
                // Only a model without a code gets a default one, so a code loaded for editing is
                // never overwritten here.
                if (_currModel.Code.IsNullOrEmpties())
                {
                    GetDefaultNumerationDefaultResponse responseDefault = _service.GetDefaultNumerationDefault(NumerationType.DocRestaurantIngredients);
                    // If the call fails or returns no series, the code stays empty and the model
                    // is not marked changed.
                    if (responseDefault.Result && responseDefault.NumerationsModel != null)
                    {
                        _currModel.Code = responseDefault.NumerationsModel.GetNumerationCode();
                        _currModel.NumerationID = responseDefault.NumerationsModel.ID;
                        this.Dispatcher?.Invoke(new Action(()=>{
                            _txtCode.Text = _currModel.Code;
                        }));
                        change = true;
                    }
                }

                // DataChanged fires only when a code was assigned, for example a new ingredient
                // that picked up its first default code.
                if (change)
                    _currModel.DataChanged();
            });
        }

        protected override void Drawing()
        {
            // The tab control goes into the inherited _tab field and becomes the whole page
            // content. Controls are added in display order.
            _tab = CiD.AddTabControl();
            this.Content = _tab;

            _tabGeneral = CiD.AddTabItem(_tab, _Labels.General);
            StackPanel stackPanel = CiD.AddStackPanel(_tabGeneral);
            stackPanel.Margin = new Thickness(0, 10, 0, 10);

            WrapPanel wrapPanel = CiD.AddWrapPanel(stackPanel);

            WrapPanel wrapPanel1 = CiD.AddWrapPanel(wrapPanel);
            _txtCode = CiD.AddTextBox(wrapPanel1, _Labels.Code, labelDictionary: LabelDictionary.LayoutLvl4);
            // While the code is linked to a series, any key press asks whether to drop the link.
            // Declining sets Handled, so the key is swallowed and the code is unchanged. After the
            // link is dropped, later keys pass without asking.
            _txtCode.PreviewKeyDown += (sender, e) =>
            {
                if (_currModel.NumerationID.HasValue)
                {
                    PopUp popup = new PopUp(TypePopUp.Question, _Labels.DoYouWantRemoveNumeration);
                    popup.ShowEx();
                    if (popup.DialogResult == true)
                        _currModel.NumerationID = null;
                    else
                        e.Handled = true;
                }
            };

            // The new-code button is skipped in tab order, so tabbing from the code reaches the
            // ingredient field next.
            _btnGetNewItemCode = CiD.AddButton(wrapPanel1, "", _Labels.Prefix_Img);
            _btnGetNewItemCode.Click += onGetNewItemCodeClick;
            _btnGetNewItemCode.IsTabStop = false;
            _txtIngredient = CiD.AddTextBox(wrapPanel, _Labels.Ingredient, labelDictionary: LabelDictionary.LayoutLvl4);
            _txtIngredient.TextChanged += onIngredientTextChanged;
            _txtDescription = CiD.AddTextBox(wrapPanel, _Labels.Description, labelDictionary: LabelDictionary.LayoutLvl4);

            _chkEnabled = CiD.AddCheckBox(wrapPanel, _Labels.Enabled, LabelDictionary.LayoutLvl4);

            _dblAddPrice = CiD.AddDoubleUpDown(wrapPanel, _Labels.AddPrice, labelDictionary: LabelDictionary.LayoutLvl4);
            _dblRemoveDiscount = CiD.AddDoubleUpDown(wrapPanel, _Labels.RemoveDiscount, labelDictionary: LabelDictionary.LayoutLvl4);

            wrapPanel = CiD.AddWrapPanel(stackPanel);

            WrapPanel wrapPanel2 = CiD.AddWrapPanel(wrapPanel);
            _txtItem = CiD.AddTextBox(wrapPanel2, _Labels.WarehouseBridge, labelDictionary: LabelDictionary.LayoutLvl4);
            // The linked item is changed only through the search and clear buttons beside it,
            // never by typing.
            _txtItem.IsReadOnly = true;
            _btnSelectItem = CiD.AddButton(wrapPanel2, "", _Labels.Search_Img);
            _btnSelectItem.Click += btnSelectItem_Click;
            _btnClearItem = CiD.AddButton(wrapPanel2, "", _Labels.Delete_Img);
            _btnClearItem.Click += btnSelectItem_Clear;

            _dblQuantity = CiD.AddDoubleUpDown(wrapPanel, _Labels.Quantity, labelDictionary: LabelDictionary.LayoutLvl4);
            _cmbMaterialType = CiD.AddComboBox(wrapPanel, _Labels.MaterialType, LabelDictionary.LayoutLvl4);
            // The combo is filled from the MaterialType enum. Its SelectedValue is handled as an
            // int below and in Validate.
            CiD.AddSourceEnum(_cmbMaterialType, typeof(MaterialType));


            // An edited model is copied into the controls. A new ingredient starts enabled with no
            // linked item.
            if (IsEdit)
            {
                _txtCode.Text = _currModel.Code;
                _txtIngredient.Text = _currModel.Ingredient;
                _txtDescription.Text = _currModel.Description;
                _chkEnabled.IsChecked = _currModel.Enabled;
                _dblAddPrice.Value = _currModel.AddPrice;
                _dblRemoveDiscount.Value = _currModel.RemoveDiscount;
                _dblQuantity.Value = _currModel.Quantity;
                // The enum is converted to int to match the combo's values. A null material type
                // leaves nothing selected.
                _cmbMaterialType.SelectedValue = _currModel.MaterialType?.ToInt();
                updateItemDisplay();
            }
            else
            {
                _chkEnabled.IsChecked = true;
                updateItemDisplay();
            }

            // The server-map tab is added only on a cloud server, listing all slave servers.
            if (GlobalProperty.Instance().Token.ServerType == ServerType.CloudServer)
            {
                DrawingTabServerMap(_service.GetServerSlaves(new ServerSlaveFilter { All = true }), _currModel, true);
            }
        }

        /// <summary>
        /// Keeps the description in step with the ingredient while the description is still part of
        /// it. For example, ingredient "Tomat" with description "Toma" becomes "Tomat" on the next
        /// key. An empty description is contained in any text, so it starts mirroring at once. Once
        /// the description holds text the ingredient lacks, it is left alone. Clearing the
        /// ingredient always clears the description.
        /// </summary>
        private void onIngredientTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_txtIngredient.Text.IsNullOrEmpties())
            {
                _txtDescription.Text = "";
                return;
            }

            if (_txtIngredient.Text.Contains(_txtDescription.Text))
                _txtDescription.Text = _txtIngredient.Text;
        }

        /// <summary>
        /// Both step methods return null, so the wizard has no page before or after this one.
        /// </summary>
        public override AncestralStepWizard? GetNextStepPage()
        {
          
            return null;
        }
        public override AncestralStepWizard? GetPreviousStepPage()
        {
            return null;
        }

        #region Methods
        /// <summary>
        /// Rejects an empty ingredient with an alert. Otherwise it copies every control into the
        /// model, stamps the current user and time, applies the server map, and publishes the model
        /// with a refresh request to the owning page wizard. An exception is logged and counts as a
        /// failed validation.
        /// </summary>
        public override bool Validate()
        {
            try
            {
                if (_txtIngredient.Text.IsNullOrEmpties())
                {
                    PopUp popUp = new PopUp(TypePopUp.Alert, _Labels.IngredientNotValid);
                    popUp.ShowEx();
                    return false;
                }

                _currModel.Code = _txtCode.Text;
                _currModel.Ingredient = _txtIngredient.Text;
                _currModel.Description = _txtDescription.Text;
                // An undetermined checkbox counts as enabled, and an empty price or discount field
                // counts as 0.
                _currModel.Enabled = _chkEnabled.IsChecked.GetValueOrDefault(true);
                _currModel.AddPrice = _dblAddPrice.Value.GetValueOrDefault();
                _currModel.RemoveDiscount = _dblRemoveDiscount.Value.GetValueOrDefault();
                // Quantity and material type are saved only while an item is linked. Without one
                // they are stored as null, whatever the controls show.
                _currModel.Quantity = _currModel.ItemId == null ? null : _dblQuantity.Value;
                _currModel.MaterialType = _currModel.ItemId == null ? null : _cmbMaterialType.SelectedValue.ToIntOrNull().ToEnumOrNull<MaterialType>();
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
                SetServerMap(_currModel);

                ModelResult = _currModel;
                ((PageWizard)PageWizard!).RefreshView = true;
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Shows the linked item as "code - description" and enables quantity and material type
        /// only while an item is set. Without an item, both controls are also emptied so stale
        /// values cannot be saved or seen.
        /// </summary>
        private void updateItemDisplay()
        {
            _txtItem.Text = _currModel.ItemId == null ? null : _currModel.ItemCode + " - " + _currModel.ItemDescription;
            _dblQuantity.IsEnabled = _currModel.ItemId != null;
            _cmbMaterialType.IsEnabled = _currModel.ItemId != null;
            if (_currModel.ItemId == null)
            {
                _dblQuantity.Value = null;
                _cmbMaterialType.SelectedValue = null;
            }
        }

        /// <summary>
        /// Opens single-selection item discovery, starting from the current item code. Only a
        /// confirmed dialog with a selection replaces the link; cancelling keeps the previous item.
        /// </summary>
        private void btnSelectItem_Click(object sender, RoutedEventArgs e)
        {
            DiscoveryItem discoveryItem = new DiscoveryItem(SelectionMode.Single, _client, _currModel.ItemCode);
            discoveryItem.ShowEx();
            if (discoveryItem.DialogResult == true && discoveryItem.SelectedItem != null)
            {
                _currModel.ItemId = discoveryItem.SelectedItem.ID;
                _currModel.ItemCode = discoveryItem.SelectedItem.ItemCode;
                _currModel.ItemDescription = discoveryItem.SelectedItem.Description;
                updateItemDisplay();
            }
        }

        /// <summary>
        /// Unlinks the item. updateItemDisplay then empties and disables quantity and material
        /// type.
        /// </summary>
        private void btnSelectItem_Clear(object sender, RoutedEventArgs e)
        {
            _currModel.ItemId = null;
            _currModel.ItemCode = null;
            _currModel.ItemDescription = null;
            updateItemDisplay();
        }

        /// <summary>
        /// Loads the ingredient numeration series and lets the user pick one in a popup combo. A
        /// new code is then taken from the chosen series. The code goes into the text box, which
        /// reaches the model only in Validate, while the series ID is stored on the model straight
        /// away. A failed service call shows an error popup, and an exception is only logged.
        /// </summary>
        private void onGetNewItemCodeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                GetNumerationsResponse result = _service.GetItemPrefix(new NumerationsFilter(NumerationType.DocRestaurantIngredients));
                if (result.Result)
                {
                    PopUp popUp = new PopUp(TypePopUp.OwnedSelection, _Labels.ChooseNumeration);
                    ComboBox cmbNumeration = CiD.AddComboBox(CiD.AddStackPanel(popUp.ControlWrapPanel), _Labels.Numerations, LabelDictionary.LayoutLvl2);
                    CiD.AddSource(cmbNumeration, result.NumerationsModels, "ID", "PrefixSuffix");
                    popUp.ShowEx();
                    // A code is taken only when the popup was confirmed with a series chosen.
                    if (popUp.DialogResult != true || cmbNumeration.SelectedValue == null || cmbNumeration.SelectedItem == null)
                    {
                        return;
                    }
                    TakeNumerationResponse resultNew = _service.TakeNewItemCode(cmbNumeration.SelectedItem as NumerationsModel);

                    if (resultNew.Result)
                    {
                        _txtCode.Text = resultNew.NumerationsModel.GetNumerationCode();
                        // With NumerationID set again, the next key press in the code asks before
                        // unlinking.
                        _currModel.NumerationID = resultNew.NumerationsModel.ID;
                    }
                    else
                    {
                        PopUp p = new PopUp(TypePopUp.Error, _Labels.GetInfoError);
                        p.ShowEx();
                    }
                }
                else
                {
                    PopUp p = new PopUp(TypePopUp.Error, _Labels.GetInfoError);
                    p.ShowEx();
                }
            }
            catch (Exception plEx)
            {
                Logger.Error(plEx);
            }
        }
        #endregion

    }
}
