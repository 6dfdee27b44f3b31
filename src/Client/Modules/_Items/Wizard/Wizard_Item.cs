/*
 * Sets up the wizard that creates or edits one ItemModel. The constructor picks the wizard's step
 * flags from whether the item is new, sets a new item's type to restaurant on a restaurant-only
 * license, and loads the balances once. After loading, a background task fills an empty item code
 * from the default items numeration, fills both variant combo boxes and then marks the model
 * changed. The task runs off the UI thread, so every control update goes through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using Client.Services;
using Common.GlobalProperties;
using Common.Helper.Extention;
using Common.Model;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Wizard;
using Xceed.Wpf.Toolkit;
using Enum = Common.Enum;

namespace Client.Modules._Items.Wizard
{
    public partial class Wizard_Item : AncestralStepWizard
    {
        private Service _service;
        private TextBox _txtItemCode;
        private TextBox _txtDescription;
        private TextBox _txtShortDescription;
        private TextBox _txtMainItem;
        private TextBox _txtMainItemDesc;
        private TextBox _txtCategoryItem;
        private TextBox _txtCaliberItem;
        private TextBox _txtOriginItem;
        private TextBox _txtIngredients1;
        private TextBox _txtIngredients2;
        private TextBox _txtIngredients3;
        private TextBox _txtIngredients4;
        private TextBox _txtIngredients5;
        private TextBox _txtIngredients6;
        private TextBox _txtIngredients7;
        private TextBox _txtIngredients8;
        private TextBox _txtIngredients9;
        private TextBox _txtIngredients10;
        private IntegerUpDown _intPxC;
        private IntegerUpDown _intCashCatOrder;
        private IntegerUpDown _intExpirationDays;
        private IntegerUpDown _intBalanceList;
        private IntegerUpDown _intCxS;
        private IntegerUpDown _intSxP;
        private IntegerUpDown _intSelfOrderMaxPerCover;
        private ComboBox _cmbAllowHalf;
        private ComboBox _cmbUseFormats;
        private WrapPanel _panelFormatPrices;
        private DoubleUpDown _dblVolume;
        private DoubleUpDown _dblWeight;
        private DoubleUpDown _dblHeight;
        private DoubleUpDown _dblLength;
        private DoubleUpDown _dblThickness;
        private DoubleUpDown _dblSMax;
        private DoubleUpDown _dblSMin;
        private DoubleUpDown _dblEnhancementCostParam;
        private ComboBox _cmbSellType;
        private ComboBox _cmbVat;
        private ComboBox _cmbUm;
        private ComboBox _cmbItemType;
        private ComboBox _cmbItemState;
        private ComboBox _cmbItemCategory;
        private ComboBox _cmbMenuCategory;
        private ComboBox _cmbGender;
        private ComboBox _cmbBrands;
        private ComboBox _cmbDepartment;
        private ComboBox _cmbCashCategories;
        private ComboBox _cmbCostEnhancement;
        private ComboBox _cmbVariant1;
        private ComboBox _cmbVariant2;
        private CheckBox _chkPromo;
        private CheckBox _chkBlocked;
        private CheckBox _chkTrasmitted;
        private CheckBox _chkMRP;
        private ItemModel _currModel;
        private TabItem _tabGeneral;
        private TabItem _tabBarcode;
        private TabItem _tabPromoDiscount;
        private TabItem _tabAddInfo;
        private TabItem _tabMRP;
        private TabItem _tabSuppRef;
        private TabItem _tabTakeBuy;
        private TabItem _tabExtraPoint;
        private TabItem _tabPromoTrigger;
        private TabItem _tabPromoLastCall;
        private TabItem _tabPlu;
        private TabItem _tabPrice;
        private TabItem _tabCost;
        private TabItem _tabLotsAndExp;
        private TabItem _tabStock;
        private TabItem _tabBuyPromo;
        private TabItem _tabBillOfMaterials;
        private TabItem _tabAccountingStock;
        private TabItem _tabStockVariant;
        private TabItem _tabIngredients;
        private DataGrid _dtgBarcode;
        private DataGrid _dtgSuppRef;
        private DataGrid _dtgPromoDiscount;
        private DataGrid _dtgPromoTakeBuy;
        private DataGrid _dtgExtraPoint;
        private DataGrid _dtgPromoTrigger;
        private DataGrid _dtgPromoLastCall;
        private DataGrid _dtgPlu;
        private DataGrid _dtgPrice;
        private DataGrid _dtgBillOfMaterials;
        private DataGrid _dtgCost;
        private DataGrid _dtgLotsAndExp;
        private DataGrid _dtgStock;
        private DataGrid _dtgBuyPromo;
        private DataGrid _dtgAccountingStock;
        private DataGrid _dtgStockVariant;
        private Button _btnGetNewItemCode;
        private Button _btnGetMainItem;
        private Button _btnRemoveMainItem;
        /// <summary>
        /// Filled once in the constructor from the service and not reloaded while the wizard is
        /// open.
        /// </summary>
        private BalanceModel[] _balances;
        private CR_ClientManagerService.ClientManagerService _client;
        private ButtonCust _btnImgItem;
        private WrapPanel _wrapCostEnhancement;
        private WrapPanel _wrapVariant1;
        private WrapPanel _wrapVariant2;
        private Label _lblCostEnhancementParam;
        private double _avgCost;
        private double _lastCost;
        private double _listCost;
        private DoubleList<RestaurantIngredientModel> _dblIngredients;
        private TextBox _txtSearchAvailableIngredients;
        private TextBox _txtSearchAssignedIngredients;
        private Dictionary<long, RestaurantItemIngredientModel> _ingredientRecipeOverrides;
        private long? _selectedIngredientId;
        private GroupBox _grpSelectedIngredientDetail;
        private DoubleUpDown _dblSelectedIngredientQuantity;
        private ComboBox _cmbSelectedIngredientMaterialType;
        private CheckBox _chkSelectedIngredientRemovable;
        private Button _btnIngredientMoveUp;
        private Button _btnIngredientMoveDown;
        private HashSet<(long, int)> _pluDellArticolo;
        private HashSet<(long, int)> _pluConfermati;
        /// <summary>
        /// The tuple names show that each PluModel maps to a balance id and a PLU number.
        /// </summary>
        private Dictionary<PluModel, (long BalanceId, int Plu)> _pluAccettati;
        /// <summary>
        /// Starts as an empty array rather than null, so code that enumerates the formats before
        /// any are loaded finds nothing and does not throw.
        /// </summary>
        private RestaurantFormatModel[] _allFormats = Array.Empty<RestaurantFormatModel>();
        /// <summary>
        /// Readonly, so this list instance stays the same for the wizard's whole life and only its
        /// contents can change.
        /// </summary>
        private readonly List<(RestaurantFormatModel Format, DoubleUpDown Field)> _formatPriceFields = new List<(RestaurantFormatModel Format, DoubleUpDown Field)>();
        /// <summary>
        /// The value is nullable, so a format id can be a key with no price number stored.
        /// </summary>
        private readonly Dictionary<long, double?> _formatPriceDraft = new Dictionary<long, double?>();

        /// <summary>
        /// A new item (ID 0) gets SAVE combined with NONE. An existing item gets SAVE combined with
        /// IDS. The flag choice depends only on the ID at construction time.
        /// </summary>
        public Wizard_Item(ItemModel itemModel, string title, CR_ClientManagerService.ClientManagerService clientManager, Service service) : base(itemModel, title, StepType.SAVE | (itemModel.ID == 0 ? StepType.NONE : StepType.IDS))
        {
            // Runs before any field is used, so the controls the rest of the class depends on
            // exist first.
            InitializeComponent();

            // Runs only for a new item whose license has restaurant but not retail. An existing
            // item's type is never overwritten here, and a license with both keeps the incoming
            // type.
            if (itemModel.ID == 0 && GlobalProperty.Instance().Token.License.HasRestaurant() && !GlobalProperty.Instance().Token.License.HasRetail())
                itemModel.ItemsType = Enum.ItemsType.RESTAURANT;

            this._client = clientManager;
            
            this._service = service;
            this._currModel = itemModel;

            // This is a synchronous service call, so building the wizard waits until the balances
            // have been returned.
            this._balances = this._service.GetBalances();
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            // Focus is set on the UI thread before the background work starts, so the user can
            // start typing while data loads.
            _txtItemCode.Focus();
            // The task is discarded, so AfterLoad returns at once and nothing waits for the task
            // or sees its exceptions.
            _ = Task.Run(() =>
            {
                // Stays false unless a numeration code is actually assigned, so DataChanged runs
                // only when the model was changed here.
                bool itemCodeChanged = false;

                // An item that already has a code keeps it, and no numeration is requested.
                if (_currModel.ItemCode.IsNullOrEmpties())
                {
                    var defaultNumeration = _service.GetDefaultNumerationDefault(Enum.NumerationType.ITEMS);
                    // Both a true Result and a non-null NumerationsModel are needed. If either
                    // fails, the code stays empty and the flag stays false.
                    if (defaultNumeration.Result && defaultNumeration.NumerationsModel != null)
                    {
                        _currModel.ItemCode = defaultNumeration.NumerationsModel.GetNumerationCode();
                        // Invoke blocks this background task until the text box is updated on the
                        // UI thread. The null-conditional skips the update when Dispatcher is
                        // null.
                        Dispatcher?.Invoke(() => _txtItemCode.Text = _currModel.ItemCode);

                        // The numeration's ID is stored next to the generated code on the same
                        // model.
                        _currModel.NumerationID = defaultNumeration.NumerationsModel.ID;

                        itemCodeChanged = true;
                    }
                }

                // The filter sets All to true and both "only" flags to false. If the service
                // returns null, the null-conditional makes variants null instead of throwing.
                var variants = _service.GetItemVariants(new Common.Model.Filter.ItemVariantFilter(onlyVariant1: false, onlyVariant2: false) { All = true })?.ItemVariantModels;
                Dispatcher?.Invoke(() =>
                {
                    // Both combo boxes get the same variant list with the same ID and Code member
                    // names.
                    CiD.AddSource(_cmbVariant1, variants, nameof(ItemVariantModel.ID), nameof(ItemVariantModel.Code));
                    CiD.AddSource(_cmbVariant2, variants, nameof(ItemVariantModel.ID), nameof(ItemVariantModel.Code));

                    // The selections are set after the sources, so the model's Variant1 and
                    // Variant2 values can be matched against loaded items.
                    _cmbVariant1.SelectedValue = _currModel.Variant1;
                    _cmbVariant2.SelectedValue = _currModel.Variant2;

                    // Called inside the same Invoke, after the variant combos are filled and
                    // selected.
                    updateItemType();
                });

                // Runs on the background thread after every Dispatcher call has finished, and only
                // when a new code was assigned.
                if (itemCodeChanged)
                    _currModel.DataChanged();
            });
        }
    }
}
