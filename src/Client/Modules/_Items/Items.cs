/*
 * Shows a filterable, paged grid of items with info, edit and delete actions for the current row,
 * plus bulk delete, bulk update, list generation and five CSV imports. The constructor builds the
 * service and a provider that pulls its filter through GetFilter. CreateFastTabFilter builds the
 * filter controls, AfterLoad fills their lookup lists on a worker thread, and Search refreshes the
 * grid, which reads the controls back on the UI thread. License flags and the server type decide
 * which controls, columns and buttons exist, and later uses of those controls are guarded by the
 * same check or by a null test. The imports share one set of fields: a click handler stores the
 * chosen paths and starts a progress-bar worker, DoWork parses the lines and counts the results,
 * and RunWorkerCompleted reports them and offers the failed lines as a file.
 */
#region

using Client.ObjectProviders;
using Client.Services;
using CR_ClientManagerService;
using Common.Enum;
using Common.Helper.Extention;
using Common.GlobalProperties;
using Common.Helper;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.Model.View;
using Common.Service;
using Common.Service.ServiceHelper;
using SolteRel.Utility;
using NerpLabels._Labels;
using StandardHelper.Enum;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using VisualApplicationFramework.Progress_Bar;
using Common.Service.ServiceModel.Items;
using Common.Service.ServiceModel.ItemLists;
using Client.Modules._ItemLeadgerEntry;
using Client.Modules._ItemValueLeadgerEntry;
using Client.Modules._ItemList.Wizard;

#endregion

namespace Client.Modules._Items
{
public partial class Items : PageAncestralNavigator
{
	/// <summary>
	/// Grid that pages its rows in from _provider. CreateVirtualNavigator creates it, and OnDispose
	/// disposes it and sets it to null. Search, selection, edit, delete and export all go through
	/// it.
	/// </summary>
	private VirtualRepeater<ViewItemModel> _virtualNavigator;

	#region Controls

	private System.Windows.Controls.TextBox _txtItemCode, _txtDescription, _txtBarcode, _txtBrand, _txtSuppRef;
	/// <summary>
	/// All six check boxes are three-state and start at null, which is also the state
	/// ClearFieldFilter restores; GetFilter passes each IsChecked value on unchanged.
	/// </summary>
	private System.Windows.Controls.CheckBox _chkTrasmitted, _chkWithStock, _chkMrp, _chkInPromo, _chkPriceVariation, _chkPromoVariation;
	/// <summary>
	/// _intPlu exists only with a retail license; _intFamily is always created.
	/// </summary>
	private Xceed.Wpf.Toolkit.IntegerUpDown _intPlu, _intFamily;
	/// <summary>
	/// _cmbBalance exists only with a retail license; the other four combos here are always created
	/// and filled from enums.
	/// </summary>
	private System.Windows.Controls.ComboBox _cmbItemState, _cmbBalance, _cmbUm, _cmbItemType, _cmbSellType;
	/// <summary>
	/// _cmbWarehouse exists only on a server-type installation, _cmbCashCategory only with retail,
	/// and the two menu combos only with restaurant; department, category, sub-category, VAT and
	/// supplier are always created.
	/// </summary>
	private System.Windows.Controls.ComboBox _cmbDepartment, _cmbCategory, _cmbSubCategory, _cmbCashCategory, _cmbMenuCategory, _cmbMenuSubCategory, _cmbVat, _cmbWarehouse, _cmbSuppliers;

	#endregion

	/// <summary>
	/// Hides the base class's service field with this page's own Service, built from the client in
	/// the constructor; the calls in this class go through it.
	/// </summary>
	private new Service _service;

	/// <summary>
	/// The five import buttons are created only with a retail license and otherwise stay null; list
	/// generation and bulk update are always added.
	/// </summary>
	private System.Windows.Controls.Button _btnImport, _btnImportBarcodes, _btnImportSuppRef, _btnImportItemPrice, _btnImportItemPlu, _btnGenerateList, _btnItemBulkUpdate;

	/// <summary>
	/// Holds GetFilter as a callback, so each grid refresh reads the filter controls as they are at
	/// that moment.
	/// </summary>
	private ViewItemsProvider _provider;
	private ClientManagerService _client;
	/// <summary>
	/// Optional start filter from the caller. GetFilter copies it into the controls once and clears
	/// it, and ClearFieldFilter also clears it so it cannot come back on a later search.
	/// </summary>
	private ViewItemFilter _viewItemStart;
	/// <summary>
	/// Unfiltered sub-category list, kept so that clearing the main category can restore it without
	/// another service call; filled in AfterLoad.
	/// </summary>
	private ItemsCategoryModel[] _allSubCategories;
	/// <summary>
	/// Same for menu sub-categories; stays null without a restaurant license.
	/// </summary>
	private ItemsCategoryModel[] _allMenuSubCategories;


	/// <summary>
	/// The base receives the page title, image and the add and delete permission delegates.
	/// InitializeComponent runs before the service and provider are built; the provider only stores
	/// GetFilter here and calls it later.
	/// </summary>
	public Items(string namePage, ClientManagerService service, ViewItemFilter viewItemStart) :
		base(Labels.Items, Labels.Items_Img, namePage, new CanAdd(UtilityModules.CanAdd), new CanDelete(UtilityModules.CanDelete), false)
	{
		InitializeComponent();
		_client = service;
		_service = new Service(_client);
		_viewItemStart = viewItemStart;
		_provider = new ViewItemsProvider(_service, GetFilter);
	}

	/// <summary>
	/// Reads the lookup lists on a worker thread so the page does not wait for them, then sets the
	/// combo sources in one Dispatcher call. Cash categories are read only with retail, menu
	/// categories only with restaurant and warehouses only on a server; otherwise those locals stay
	/// null and the matching combos are not touched.
	/// </summary>
	protected override void AfterLoad(object sender, EventArgs e)
	{
		base.AfterLoad(sender, e);
		Task.Run(() =>
		{
			var departments = _service.GetDepartments(new DepartmentFilter("", null, false, false));
			var cashCategory = GlobalProperty.Instance().Token.License.HasRetail() ? _service.GetCashCategories(new CashCategoryFilter(false, false)) : null;
			var vatModel = _service.GetVats(new VatFilter("", null, false, false));
			var categories = _service.GetItemCategories(new ItemsCategoriesFilter(CategoryType.Items, false, true, "", null, "", false, false));
			// The full sub-category list goes into a field as well as into the combo, because the
			// category handler below falls back to it when the main category is cleared.
			_allSubCategories = _service.GetItemCategories(new ItemsCategoriesFilter(CategoryType.Items, true, false, "", null, "", false, false) { OnlyRootCategories = true });
			ItemsCategoryModel[] menuCategories = null;
			if (GlobalProperty.Instance().Token.License.HasRestaurant())
			{
				menuCategories = _service.GetItemCategories(new ItemsCategoriesFilter(CategoryType.MenuCategory, false, true, "", null, "", false, false));
				_allMenuSubCategories = _service.GetItemCategories(new ItemsCategoriesFilter(CategoryType.MenuCategory, true, false, "", null, "", false, false) { OnlyRootCategories = true });
			}
			var suppliers = _service.GetSuppliers(new SuppliersFilter("", null, false, false) { All = true });
			System.Collections.IEnumerable warehouses = null;
			// Warehouses are fetched only on a server, which is the same condition under which
			// CreateFastTabFilter created _cmbWarehouse.
			if (GlobalProperty.Instance().Token.ServerType == ServerType.Server)
			{
				warehouses = _service.GetWarehouses(new WarehouseFilter(false, false) { All = true });
			}
			// Combo sources may only be set on the UI thread, so the fetched data crosses back
			// through Dispatcher.Invoke.
			Dispatcher?.Invoke(() =>
			{
				_cmbDepartment.AddSource(departments, "ID", "Department");
				_cmbVat.AddSource(vatModel, "ID", "VatCode");
				_cmbCategory.AddSource(categories, "ID", "Category");
				_cmbSubCategory.AddSource(_allSubCategories, "ID", "Category");
				_cmbSuppliers.AddSource(suppliers, "ID", "Society");
				if (GlobalProperty.Instance().Token.ServerType == ServerType.Server)
				{
					_cmbWarehouse.AddSource(warehouses, "ID", "Warehouse");
				}

				if (GlobalProperty.Instance().Token.License.HasRetail())
				{
					_cmbCashCategory.AddSource(cashCategory, "ID", "Name");
				}

				// Cascading filter. Picking a main category fetches only its sub-categories on a
				// worker thread and replaces the sub-category list; for example, selecting
				// category ID 12 sends a filter with MainCategoryID 12. A selection that converts
				// to null restores _allSubCategories. The selected value is read through the
				// Dispatcher because the worker thread cannot read the combo directly.
				_cmbCategory.SelectionChanged += (_, __) => { Task.Run(() => { long? mainCategoryID = null; Dispatcher?.Invoke(() => { mainCategoryID = _cmbCategory.SelectedValue.ToLongOrNull(); }); if (mainCategoryID != null) { var subCat = _service.GetItemCategories(new ItemsCategoriesFilter(CategoryType.Items, true, false, "", null, "", false, false) { MainCategoryID = mainCategoryID.Value }); Dispatcher?.Invoke(() => { _cmbSubCategory.AddSource(subCat, "ID", "Category"); }); } else { Dispatcher?.Invoke(() => { _cmbSubCategory.AddSource(_allSubCategories, "ID", "Category"); }); } }); };
				if (GlobalProperty.Instance().Token.License.HasRestaurant())
				{
					_cmbMenuCategory.AddSource(menuCategories, "ID", "Category");
					_cmbMenuSubCategory.AddSource(_allMenuSubCategories, "ID", "Category");
					// Same cascade for menu categories, wired only with a restaurant license; a
					// cleared selection restores _allMenuSubCategories.
					_cmbMenuCategory.SelectionChanged += (_, __) => { Task.Run(() => { long? mainMenuCategoryID = null; Dispatcher?.Invoke(() => { mainMenuCategoryID = _cmbMenuCategory.SelectedValue.ToLongOrNull(); }); if (mainMenuCategoryID != null) { var subMenuCat = _service.GetItemCategories(new ItemsCategoriesFilter(CategoryType.MenuCategory, true, false, "", null, "", false, false) { MainCategoryID = mainMenuCategoryID.Value }); Dispatcher?.Invoke(() => { _cmbMenuSubCategory.AddSource(subMenuCat, "ID", "Category"); }); } else { Dispatcher?.Invoke(() => { _cmbMenuSubCategory.AddSource(_allMenuSubCategories, "ID", "Category"); }); } }); };
				}
			});
		});
		// Runs on the UI thread right away, without waiting for the lookups above. It dereferences
		// _virtualNavigator to pass GetSelectedIds, so the grid must already exist when AfterLoad
		// runs.
		DrawingBtnAssingServerSlave(EntityType.Item, _service.GetServerSlaves, _service.AssignServerSlave, _virtualNavigator.GetSelectedIds);
	}

	protected override void CreateButton(WrapPanel wrapPanel)
	{
		_btnSearch = wrapPanel.AddButton(Labels.Search, Labels.Search_Img, ButtonDictionary.ButtonStd, ImageDictionary.Image_21, LabelDictionary.Button_Label_10);
		_btnSearch.Click += btnSearchClick;
		// As the default button, Search runs when Enter is pressed in the filter fields.
		_btnSearch.IsDefault = true;

		_btnClear = wrapPanel.AddButton(Labels.Clear, Labels.Clear_Img, ButtonDictionary.ButtonStd, ImageDictionary.Image_21, LabelDictionary.Button_Label_10);
		_btnClear.Click += btnClearClick;

		_btnAdd = wrapPanel.AddButton(Labels.Add, Labels.Add_Img, ButtonDictionary.ButtonStd, ImageDictionary.Image_21, LabelDictionary.Button_Label_10);
		_btnAdd.Click += btnAddClick;

		_btnDeleteTop = wrapPanel.AddButton(Labels.Delete, Labels.Delete_Img, ButtonDictionary.ButtonStd, ImageDictionary.Image_21, LabelDictionary.Button_Label_10);
		_btnDeleteTop.Click += btnDeleteTopClick;

		_btnExport = wrapPanel.AddButton(Labels.Export, Labels.Export_Img, ButtonDictionary.ButtonStd, ImageDictionary.Image_21, LabelDictionary.Button_Label_10);
		_btnExport.Click += btnExportClick;

		// Import buttons are created only here and only with a retail license; nothing outside
		// CreateButton and their own handlers uses these fields.
		if (GlobalProperty.Instance().Token.License.HasRetail())
		{
			_btnImport = wrapPanel.AddButton(Labels.ImportItems, Labels.Import_Img, ButtonDictionary.ButtonStd, ImageDictionary.Image_21, LabelDictionary.Button_Label_10);
			_btnImport.Click += onImportItem_Click;

			_btnImportBarcodes = wrapPanel.AddButton(Labels.ImportBarcodes, Labels.Import_Img, ButtonDictionary.ButtonStd, ImageDictionary.Image_21, LabelDictionary.Button_Label_10);
			_btnImportBarcodes.Click += onImportBarcodes_Click;

			_btnImportSuppRef = wrapPanel.AddButton(Labels.ImportSuppRef, Labels.Import_Img, ButtonDictionary.ButtonStd, ImageDictionary.Image_21, LabelDictionary.Button_Label_10);
			_btnImportSuppRef.Click += onImportSuppRef_Click;

			_btnImportItemPrice = wrapPanel.AddButton(Labels.ImportItemPrice, Labels.Import_Img, ButtonDictionary.ButtonStd, ImageDictionary.Image_21, LabelDictionary.Button_Label_10);
			_btnImportItemPrice.Click += onImportItemPrice_Click;

			_btnImportItemPlu = wrapPanel.AddButton(Labels.ImportItemPlu, Labels.Import_Img, ButtonDictionary.ButtonStd, ImageDictionary.Image_21, LabelDictionary.Button_Label_10);
			_btnImportItemPlu.Click += onImportItemPlu_Click;
		}

		// List generation and bulk update are added regardless of license or server type.
		_btnGenerateList = wrapPanel.AddButton(Labels.GenItemList, Labels.GenItemList_Img, ButtonDictionary.ButtonStd, ImageDictionary.Image_21, LabelDictionary.Button_Label_10);
		_btnGenerateList.Click += onGenerateList_Click;

		_btnItemBulkUpdate = wrapPanel.AddButton(Labels.ItemsBulkUpdate, Labels.ItemsBulkUpdate_Img, ButtonDictionary.ButtonStd, ImageDictionary.Image_21, LabelDictionary.Button_Label_10);
		_btnItemBulkUpdate.Click += btnBulkUpdateList_Click;
	}

	protected override void CreateFastTabFilter(WrapPanel wrapPanel)
	{
		// The filter area has a fixed height of 200, so filters beyond that height are reached by
		// scrolling.
		_filterScrollView.MaxHeight = 200;
		_filterScrollView.Height = 200;

		// The warehouse combo exists only on a server; AfterLoad and GetFilter repeat this
		// condition and ClearFieldFilter tests it for null.
		if (GlobalProperty.Instance().Token.ServerType == ServerType.Server)
		{
			_cmbWarehouse = wrapPanel.AddComboBox(Labels.Warehouse, LabelDictionary.TextBox_Label_15, ComboboxDictionary.ComboBox_Standard);
		}

		_txtBarcode = wrapPanel.AddTextBox(Labels.Barcode, TextBoxDictionary.TextBox_Standard, LabelDictionary.TextBox_Label_15);

		_txtItemCode = wrapPanel.AddTextBox(Labels.ItemCode, TextBoxDictionary.TextBox_Standard, LabelDictionary.TextBox_Label_15);

		_txtDescription = wrapPanel.AddTextBox(Labels.Description, TextBoxDictionary.TextBox_Standard, LabelDictionary.TextBox_Label_15);

		_cmbItemState = wrapPanel.AddComboBox(Labels.ItemState, LabelDictionary.TextBox_Label_15, ComboboxDictionary.ComboBox_Standard);
		// Enum-backed combos get their items at once; the lookup combos created below are filled
		// later, in AfterLoad.
		_cmbItemState.AddSourceEnum(typeof(ItemsState));

		_cmbSellType = wrapPanel.AddComboBox(Labels.SellType, LabelDictionary.TextBox_Label_15, ComboboxDictionary.ComboBox_Standard);
		_cmbSellType.AddSourceEnum(typeof(SellType));

		_chkTrasmitted = wrapPanel.AddCheckBox(Labels.Trasmitted, LabelDictionary.TextBox_Label_15, CheckBoxDictionary.CheckBox_Standard, true, false);
		_chkTrasmitted.IsThreeState = true;
		// Null is the starting state, and GetFilter sends it as it is.
		_chkTrasmitted.IsChecked = null;

		if (GlobalProperty.Instance().Token.License.HasRetail())
		{
			_cmbBalance = wrapPanel.AddComboBox(Labels.Balance, LabelDictionary.TextBox_Label_15, ComboboxDictionary.ComboBox_Standard);
			// Balances are read synchronously on the UI thread while the filters are built, unlike
			// the lookups loaded in AfterLoad.
			_cmbBalance.AddSource(_service.GetBalances(), "ID", "Balance");

			_intPlu = wrapPanel.AddIntegerUpDownBase(Labels.Plu, IntegerUpDownDictionary.IntegerUpDown_Standard, LabelDictionary.TextBox_Label_15);
		}

		_intFamily = wrapPanel.AddIntegerUpDownBase(Labels.Family, IntegerUpDownDictionary.IntegerUpDown_Standard, LabelDictionary.TextBox_Label_15);

		_chkInPromo = wrapPanel.AddCheckBox(Labels.InPromo, LabelDictionary.TextBox_Label_15, CheckBoxDictionary.CheckBox_Standard, true, false);
		_chkInPromo.IsThreeState = true;
		_chkInPromo.IsChecked = null;

		_cmbUm = wrapPanel.AddComboBox(Labels.UMs, LabelDictionary.TextBox_Label_15, ComboboxDictionary.ComboBox_Standard);
		_cmbUm.AddSourceEnum(typeof(UMs));

		_cmbDepartment = wrapPanel.AddComboBox(Labels.Department, LabelDictionary.TextBox_Label_15, ComboboxDictionary.ComboBox_Standard);

		_cmbCategory = wrapPanel.AddComboBox(Labels.MainCategory, LabelDictionary.TextBox_Label_15, ComboboxDictionary.ComboBox_Standard);

		_cmbSubCategory = wrapPanel.AddComboBox(Labels.CategoryItem, LabelDictionary.TextBox_Label_15, ComboboxDictionary.ComboBox_Standard);

		if (GlobalProperty.Instance().Token.License.HasRetail())
		{
			_cmbCashCategory = wrapPanel.AddComboBox(Labels.CashCategory, LabelDictionary.TextBox_Label_15, ComboboxDictionary.ComboBox_Standard);
		}

		if (GlobalProperty.Instance().Token.License.HasRestaurant())
		{
			_cmbMenuCategory = wrapPanel.AddComboBox(Labels.MenuMainCategory, LabelDictionary.TextBox_Label_15, ComboboxDictionary.ComboBox_Standard);

			_cmbMenuSubCategory = wrapPanel.AddComboBox(Labels.MenuCategory, LabelDictionary.TextBox_Label_15, ComboboxDictionary.ComboBox_Standard);
		}

		_cmbVat = wrapPanel.AddComboBox(Labels.Vat, LabelDictionary.TextBox_Label_15, ComboboxDictionary.ComboBox_Standard);

		_cmbSuppliers = wrapPanel.AddComboBox(Labels.Supplier, LabelDictionary.TextBox_Label_15, ComboboxDictionary.ComboBox_Standard);

		_txtSuppRef = wrapPanel.AddTextBox(Labels.SuppRef, TextBoxDictionary.TextBox_Standard, LabelDictionary.TextBox_Label_15);
		// The supplier reference stays disabled until a supplier is picked; the handler below
		// keeps that rule.
		_txtSuppRef.IsEnabled = false;

		_cmbSuppliers.SelectionChanged += (sender, args) =>
		{
			// ToIntOrNull gives null when nothing is selected, and null > 0 is false in C#, so
			// clearing the supplier disables and empties the reference box. For example, supplier
			// ID 7 enables it, while no selection or ID 0 disables it.
			if (_cmbSuppliers.SelectedValue.ToIntOrNull() > 0)
			{
				_txtSuppRef.IsEnabled = true;
			}
			else
			{
				_txtSuppRef.IsEnabled = false;
				_txtSuppRef.Text = null;
			}
		};

		_txtBrand = wrapPanel.AddTextBox(Labels.Brand, TextBoxDictionary.TextBox_Standard, LabelDictionary.TextBox_Label_15);

		_cmbItemType = wrapPanel.AddComboBox(Labels.ItemType, LabelDictionary.TextBox_Label_15, ComboboxDictionary.ComboBox_Standard);
		_cmbItemType.AddSourceEnum(typeof(ItemsType));

		_chkPriceVariation = wrapPanel.AddCheckBox(Labels.PriceVariation, LabelDictionary.TextBox_Label_15, CheckBoxDictionary.CheckBox_Standard, true, false);
		_chkPriceVariation.IsThreeState = true;
		_chkPriceVariation.IsChecked = null;

		_chkPromoVariation = wrapPanel.AddCheckBox(Labels.PromoVariation, LabelDictionary.TextBox_Label_15, CheckBoxDictionary.CheckBox_Standard, true, false);
		_chkPromoVariation.IsThreeState = true;
		_chkPromoVariation.IsChecked = null;

		_chkWithStock = wrapPanel.AddCheckBox(Labels.WithStock, LabelDictionary.TextBox_Label_15, CheckBoxDictionary.CheckBox_Standard, true, false);
		_chkWithStock.IsThreeState = true;
		_chkWithStock.IsChecked = null;

		_chkMrp = wrapPanel.AddCheckBox(Labels.MRP, LabelDictionary.TextBox_Label_15, CheckBoxDictionary.CheckBox_Standard, true, false);
		_chkMrp.IsThreeState = true;
		_chkMrp.IsChecked = null;
	}

	protected override void CreateVirtualNavigator()
	{
		// Builds the grid over _provider, with InitColumnsBinding for its columns and Search as
		// its callback, and places it in DetailBlock.
		_virtualNavigator = new VirtualRepeater<ViewItemModel>(_provider, InitColumnsBinding, 500, true, Search);
		DetailBlock.Children.Add(_virtualNavigator);
	}

	/// <summary>
	/// Builds the columns in a fixed order. Restaurant adds the menu category column after the
	/// description, and retail adds cedi cost, list cost and sell type. Price and cost columns use
	/// the currency format, and margin uses the percentage format with a one-way binding.
	/// </summary>
	protected override void InitColumnsBinding(DataGridCustom gridView)
	{
		var x = MessageDictonaryManager.Instance();
		// The first column is the selection check box, handled by SelectorHandler. Bulk delete and
		// bulk update act on the rows GetSelectedRow returns, not on the current row.
		gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30), false, true, gridView, SelectorHandler));
		gridView.Columns.Add(new DataGridColumnTxt("ItemCode", Labels.ItemCode, new DataGridLength(1.2, DataGridLengthUnitType.Star), true));
		gridView.Columns.Add(new DataGridColumnTxt("Description", Labels.Description, new DataGridLength(2.3, DataGridLengthUnitType.Star), true));
		if (GlobalProperty.Instance().Token.License.HasRestaurant())
		{
			gridView.Columns.Add(new DataGridColumnTxt("MenuCategory", Labels.MenuCategory, new DataGridLength(1.5, DataGridLengthUnitType.Star), true));
		}

		gridView.Columns.Add(new DataGridColumnTxt("Price", Labels.Price, new DataGridLength(0.8, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn));
		// PricePromo is shown under the discount label.
		gridView.Columns.Add(new DataGridColumnTxt("PricePromo", Labels.PriceDiscount, new DataGridLength(1.2, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn));
		if (GlobalProperty.Instance().Token.License.HasRetail())
		{
			gridView.Columns.Add(new DataGridColumnTxt("CediCost", Labels.CediCost, new DataGridLength(1, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn));
		}

		gridView.Columns.Add(new DataGridColumnTxt("LastCost", Labels.LastCost, new DataGridLength(1, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn));
		if (GlobalProperty.Instance().Token.License.HasRetail())
		{
			gridView.Columns.Add(new DataGridColumnTxt("ListCost", Labels.ListCost, new DataGridLength(1, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn));
		}

		gridView.Columns.Add(new DataGridColumnTxt("MarginPerc", Labels.MarginPerc, new DataGridLength(1, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.Percentage, BindingMode.OneWay));
		gridView.Columns.Add(new DataGridColumnTxt("Quantity", Labels.Stock, new DataGridLength(0.8, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.Numeric2Digit));
		// Star widths split the remaining width in proportion, while the VAT column and the three
		// button columns keep fixed pixel widths.
		gridView.Columns.Add(new DataGridColumnTxt("VatCode", Labels.Vat, new DataGridLength(60, DataGridLengthUnitType.Pixel), true));
		// ItemType and SellType hold enum values; BindConvEnumToText turns them into display text.
		gridView.Columns.Add(new DataGridColumnTxt("ItemType", Labels.ItemType, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, new Common.BindingConverter.BindConvEnumToText(typeof(ItemsType))));
		gridView.Columns.Add(new DataGridColumnTxt("Department", Labels.Department, new DataGridLength(1.5, DataGridLengthUnitType.Star), true));
		gridView.Columns.Add(new DataGridColumnTxt("Category", Labels.CategoryItem, new DataGridLength(1.5, DataGridLengthUnitType.Star), true));
		if (GlobalProperty.Instance().Token.License.HasRetail())
		{
			gridView.Columns.Add(new DataGridColumnTxt("SellType", Labels.SellType, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, new Common.BindingConverter.BindConvEnumToText(typeof(SellType))));
		}

		// The info, edit and delete row buttons act on the grid's CurrentItem in their handlers,
		// not on an argument that names the clicked row.
		var infoBtn = new DataGridColumnButtonCustom(Labels.Info_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Button_21_Standard);
		gridView.Columns.Add(infoBtn);
		infoBtn.OnClick += infoBtn_OnClick;

		_btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Button_21_Standard);
		gridView.Columns.Add(_btnEditRow);
		_btnEditRow.OnClick += editBtn_OnClick;

		_btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Button_21_Standard);
		gridView.Columns.Add(_btnDeleteRow);
		_btnDeleteRow.OnClick += deleteBtnRow;

		gridView.SelectionChanged += gridView_SelectionChanged;
		// Sets the row colour. Inactive overrides everything, promotion overrides margin, and the
		// margin bands are tested from the lowest up with strict less-than. For example,
		// MarginPerc 0.03 gives MarginTooTooLow, 0.07 gives MarginTooLow, 0.15 gives MarginWarning
		// and 0.25 gives ItemActive; exactly 0.05 falls into MarginTooLow.
		gridView.LoadingRow += (sender, e) =>
		{
			if (e.Row.Item is ViewItemModel item)
			{
				if (item.State == ItemsState.NotActive)
				{
					e.Row.Background = GlobalProperty.Instance().ItemInactive;
				}
				else
				{
					if (item.PromoSell)
						e.Row.Background = GlobalProperty.Instance().ItemPromo;
					else
					{
						if (item.MarginPerc < 0.05)
						{
							e.Row.Background = GlobalProperty.Instance().MarginTooTooLow;
						}
						else if (item.MarginPerc < 0.1)
						{
							e.Row.Background = GlobalProperty.Instance().MarginTooLow;
						}
						else if (item.MarginPerc < 0.2)
						{
							e.Row.Background = GlobalProperty.Instance().MarginWarning;
						}
						else
						{
							e.Row.Background = GlobalProperty.Instance().ItemActive;
						}
					}
				}
			}
		};
	}

	/// <summary>
	/// Wrapped in Dispatcher.Invoke so it can be called from any thread. Only the five toolbar
	/// buttons (search, clear, add, delete and export) are switched; the import, list and bulk
	/// buttons stay enabled.
	/// </summary>
	protected override void ButtonEnable(bool enable)
	{
		Dispatcher.Invoke(() =>
		{
			_btnSearch.IsEnabled = enable;
			_btnClear.IsEnabled = enable;
			_btnAdd.IsEnabled = enable;
			_btnDeleteTop.IsEnabled = enable;
			_btnExport.IsEnabled = enable;
		});
	}

	/// <summary>
	/// START SEARCH
	/// </summary>
	protected override void Search()
	{
		// Buttons are re-enabled on both the success path and the exception path, so a failed
		// refresh does not leave the toolbar disabled.
		try
		{
			ButtonEnable(false);
			_virtualNavigator.Refresh();
			ButtonEnable(true);
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
			ButtonEnable(true);
		}
	}

	protected override void ClearFieldFilter()
	{
		try
		{
			// Clearing the start filter first stops GetFilter from writing its values back on the
			// next search.
			_viewItemStart = null;

			_txtBarcode.Text = null;
			_txtItemCode.Text = null;
			_txtDescription.Text = null;
			_txtBrand.Text = null;
			_chkTrasmitted.IsChecked = null;
			_chkPriceVariation.IsChecked = null;
			_chkPromoVariation.IsChecked = null;
			_cmbSellType.SelectedValue = null;
			// Retail and restaurant controls exist only under their licenses, so each group is
			// cleared behind the same check.
			if (GlobalProperty.Instance().Token.License.HasRetail())
			{
				_intPlu.Value = null;
				_cmbBalance.SelectedValue = null;
				_cmbCashCategory.SelectedValue = null;
			}

			if (GlobalProperty.Instance().Token.License.HasRestaurant())
			{
				_cmbMenuCategory.SelectedValue = null;
				_cmbMenuSubCategory.SelectedValue = null;
			}

			_cmbCategory.SelectedValue = null;
			_cmbDepartment.SelectedValue = null;
			_cmbSubCategory.SelectedValue = null;
			_cmbItemState.SelectedValue = null;
			_cmbUm.SelectedValue = null;
			_cmbItemType.SelectedValue = null;
			_chkInPromo.IsChecked = null;
			_chkMrp.IsChecked = null;
			_chkWithStock.IsChecked = null;
			_cmbSuppliers.SelectedValue = null;
			_cmbVat.SelectedValue = null;
			if (_cmbWarehouse != null)
			{
				_cmbWarehouse.SelectedValue = null;
			}

			// The supplier reference is emptied and disabled, as the supplier handler does for an
			// empty selection.
			_txtSuppRef.Text = null;
			_txtSuppRef.IsEnabled = false;

			// Empties the grid without starting a new search.
			_virtualNavigator?.Clear();
			_intFamily.Value = null;
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
		}
	}

	/// <summary>
	/// Called by the provider on each refresh and by list generation. All reads and the
	/// construction of the filter run inside Dispatcher.Invoke, because the controls can only be
	/// read on the UI thread, whatever thread calls this; the filter is returned once the Invoke
	/// completes.
	/// </summary>
	protected override GenericFilter GetFilter()
	{
		ViewItemFilter filter = null;
		Dispatcher.Invoke(() =>
		{
			// The start filter given to the constructor is copied into the controls once, on the
			// first call, and then set to null so that later edits by the user are kept.
			if (_viewItemStart != null)
			{
				_txtItemCode.Text = _viewItemStart.ItemCode;

				_txtBarcode.Text = _viewItemStart.Barcode;

				// Enum and ID values go through ToIntOrNull or ToLongOrNull, so a value absent
				// from the start filter leaves the combo with no selection.
				_cmbItemState.SelectedValue = _viewItemStart.State.ToIntOrNull();

				_txtDescription.Text = _viewItemStart.Description;

				_txtBrand.Text = _viewItemStart.Brand;

				_cmbSellType.SelectedValue = _viewItemStart.SellType.ToIntOrNull();

				_chkTrasmitted.IsChecked = _viewItemStart.Trasmitted;

				_chkPriceVariation.IsChecked = _viewItemStart.PriceVariation;

				_chkPromoVariation.IsChecked = _viewItemStart.PromoVariation;

				// Retail-only controls do not exist without a retail license, so their start
				// values are skipped.
				if (GlobalProperty.Instance().Token.License.HasRetail())
				{
					_intPlu.Value = _viewItemStart.Plu.ToIntOrNull();

					_cmbBalance.SelectedValue = _viewItemStart.Balance.ToLongOrNull();

					_cmbCashCategory.SelectedValue = _viewItemStart.CashCategory.ToLongOrNull();
				}

				_chkWithStock.IsChecked = _viewItemStart.WithStock;

				_chkMrp.IsChecked = _viewItemStart.MRP;

				_chkInPromo.IsChecked = _viewItemStart.InPromo;

				_cmbUm.SelectedValue = _viewItemStart.UM.ToIntOrNull();

				_cmbItemType.SelectedValue = _viewItemStart.ItemType.ToIntOrNull();

				_cmbCategory.SelectedValue = _viewItemStart.Category.ToLongOrNull();

				_cmbSubCategory.SelectedValue = _viewItemStart.SubCategory.ToLongOrNull();

				_cmbDepartment.SelectedValue = _viewItemStart.Department.ToLongOrNull();

				_cmbVat.SelectedValue = _viewItemStart.VatId.ToLongOrNull();

				_cmbSuppliers.SelectedValue = _viewItemStart.SupplierId.ToLongOrNull();

				_txtSuppRef.Text = _viewItemStart.SuppRef;

				_intFamily.Value = _viewItemStart.Family;

				_viewItemStart = null;
			}

			// Each combo converts its selection back to an enum or an ID, and an empty selection
			// becomes null. UM and ItemType pass through ToIntOrNull before ToEnumOrNull, while
			// State and SellType convert directly.
			filter = new ViewItemFilter(false, false)
			{
				ItemCode = _txtItemCode.Text,

				Barcode = _txtBarcode.Text,

				State = _cmbItemState.SelectedValue.ToEnumOrNull<ItemsState>(),

				Description = _txtDescription.Text,

				Brand = _txtBrand.Text,

				SellType = _cmbSellType.SelectedValue.ToEnumOrNull<SellType>(),

				Trasmitted = _chkTrasmitted.IsChecked,

				WithStock = _chkWithStock.IsChecked,

				MRP = _chkMrp.IsChecked,

				InPromo = _chkInPromo.IsChecked,

				UM = _cmbUm.SelectedValue.ToIntOrNull().ToEnumOrNull<UMs>(),

				ItemType = _cmbItemType.SelectedValue.ToIntOrNull().ToEnumOrNull<ItemsType>(),

				Category = _cmbCategory.SelectedValue.ToLongOrNull(),

				SubCategory = _cmbSubCategory.SelectedValue.ToLongOrNull(),

				Department = _cmbDepartment.SelectedValue.ToLongOrNull(),

				VatId = _cmbVat.SelectedValue.ToLongOrNull(),

				SupplierId = _cmbSuppliers.SelectedValue.ToLongOrNull(),

				PriceVariation = _chkPriceVariation.IsChecked,

				PromoVariation = _chkPromoVariation.IsChecked,

				SuppRef = _txtSuppRef.Text,

				Family = _intFamily.Value
			};

			// PLU, balance and cash category are set only when their retail controls exist;
			// otherwise they keep the filter's defaults.
			if (GlobalProperty.Instance().Token.License.HasRetail())
			{
				filter.Plu = _intPlu.Value;

				filter.Balance = _cmbBalance.SelectedValue.ToLongOrNull();

				filter.CashCategory = _cmbCashCategory.SelectedValue.ToLongOrNull();
			}

			// Menu category fields are set only with a restaurant license, for the same reason.
			if (GlobalProperty.Instance().Token.License.HasRestaurant())
			{
				filter.MenuCategory = _cmbMenuCategory.SelectedValue.ToLongOrNull();

				filter.MenuSubCategory = _cmbMenuSubCategory.SelectedValue.ToLongOrNull();
			}

			// The warehouse is read only on a server, where _cmbWarehouse was created.
			if (GlobalProperty.Instance().Token.ServerType == ServerType.Server)
			{
				filter.WarehouseId = _cmbWarehouse.SelectedValue.ToLongOrNull();
			}
		});

		return filter;
	}

	protected override Object GetVirtualNavigator()
	{
		return _virtualNavigator;
	}

	/// <summary>
	/// Deletes the grid's current row after a one-item confirmation. On success the grid is
	/// refreshed on a worker thread; on failure an error pop-up appears and the grid is left as it
	/// is. If no row is current, nothing happens after the confirmation.
	/// </summary>
	private void deleteBtnRow(object sender, RoutedEventArgs e)
	{
		if (!PopUp.ShowConfirmDelete(1))
		{
			return;
		}

		var element = _virtualNavigator.CurrentItem;
		if (element != null)
		{
			// The ID is wrapped in a one-element array because DeleteItems takes a batch, as the
			// toolbar delete also uses it.
			if (_service.DeleteItems(new[] { element.ID }).Result)
			{
				Task.Run(() => { _virtualNavigator.Refresh(); });
			}
			else
			{
				PopUp x = new PopUp(TypePopUp.Error_Image_White, Labels.DeleteError, this, TextBlockDictionary.Button_Label, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
				x.ShowEx();
			}
		}
	}

	#region INFO

	/// <summary>
	/// Kept so the three info buttons can close the menu pop-up before opening their own window; it
	/// is replaced on each info click.
	/// </summary>
	private PopUp _infoBtnPopUp;

	/// <summary>
	/// Shows a pop-up menu with three detail views of the current item; each button handler reads
	/// the current item again when it is clicked.
	/// </summary>
	private void infoBtn_OnClick(object sender, RoutedEventArgs e)
	{
		try
		{
			_infoBtnPopUp = new PopUp(TypePopUp.White_Wrap, Labels.ItemInfo, this, TextBlockDictionary.Button_Label, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
			var boxWrap = _infoBtnPopUp.ControlWrapPanel.AddWrapPanel(WrapPanelDictionary.Image_21_Wrap_ImgBossNero);
			boxWrap.MaxHeight = 500;

			var itemsAddInfo = boxWrap.AddButton(Labels.ItemsAddInfo, Labels.Info_Img, ButtonDictionary.Button_30_Standard, ImageDictionary.Image_30, LabelDictionary.Button_Label_10);
			itemsAddInfo.Click += itemsAddInfo_Click;

			var itemLedgerEntry = boxWrap.AddButton(Labels.ItemLedgerEntry, Labels.ItemLedgerEntry_Img, ButtonDictionary.Button_30_Standard, ImageDictionary.Image_30, LabelDictionary.Button_Label_10);
			itemLedgerEntry.Click += itemLedgerEntry_Click;

			var itemValueLedgerEntry = boxWrap.AddButton(Labels.ItemValueLedgerEntry, Labels.ItemValueLedgerEntry_Img, ButtonDictionary.Button_30_Standard, ImageDictionary.Image_30, LabelDictionary.Button_Label_10);
			itemValueLedgerEntry.Click += itemValueLedgerEntry_Click;

			_infoBtnPopUp.ShowEx();
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
		}
	}

	private void itemsAddInfo_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			var element = _virtualNavigator.CurrentItem;

			var itemInfo = _service.GetItemInfo(element.ID).ItemInfoModel;

			// The wizard opens only when the service returns info; otherwise nothing is shown and
			// the menu pop-up stays open.
			if (itemInfo != null)
			{
				_infoBtnPopUp?.Close();
				PageWizard page = new PageWizard(this, new Wizard.Wizard_ItemInfo(itemInfo, $"{Labels.ItemsInfo} - {itemInfo.ItemCode} - {itemInfo.Description}", _client, _service),
					Labels.ItemsInfo, Labels.Info_Img, new CanSave(UtilityModules.CanSave), false, WindowsDictionary.WizTwoPagePopup);
				// The window opens with Show rather than ShowDialog and is not topmost, so the
				// grid stays usable while it is open.
				page.Topmost = false;
				page.Show();
			}
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
		}
	}

	private void itemLedgerEntry_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			var element = _virtualNavigator.CurrentItem;

			if (element != null)
			{
				// The wait cursor covers the opening of the ledger page; ShowWindows passes the
				// item code as a prefilled filter for that page.
				GlobalStaticMethods.MouseStateWait();
				_infoBtnPopUp?.Close();
				ShowWindows(typeof(ItemLeadgerEntry), nameof(ItemLeadgerEntry), _client, new ItemLeadgerEntryFilter(false, false) { ItemCode = element.ItemCode });
				GlobalStaticMethods.MouseStateArrow();
			}
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
		}
	}

	private void itemValueLedgerEntry_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			var element = _virtualNavigator.CurrentItem;

			if (element != null)
			{
				// Same as the ledger button, but opens the value ledger page for the item code.
				GlobalStaticMethods.MouseStateWait();
				_infoBtnPopUp?.Close();
				ShowWindows(typeof(ItemValueLeadgerEntry), nameof(ItemValueLeadgerEntry), _client, new ItemValueLeadgerEntryFilter(false, false) { ItemCode = element.ItemCode });
				GlobalStaticMethods.MouseStateArrow();
			}
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
		}
	}

	#endregion

	/// <summary>
	/// Reads the full item for the current row, edits it in the item wizard through addOrUpdate,
	/// and after a save replaces only that row in the grid instead of running a new search.
	/// </summary>
	private void editBtn_OnClick(object sender, RoutedEventArgs e)
	{
		try
		{
			var itemRowModel = _virtualNavigator.CurrentItem;
			// Asks for all the parts this filter lists (prices, costs, barcodes, stock, lots,
			// PLUs, supplier references, promotions, bill of materials and image) so that the
			// wizard has them to edit.
			ItemsFilter itemsFilter = new ItemsFilter(false, false, false)
			{
				WithPricingInfo = true,
				WithItemCost = true,
				WithBarcode = true,
				WithItemStock = true,
				WithItemValueStock = true,
				WithLotAndExp = true,
				WithPlu = true,
				WithSuppRef = true,
				WithSellPromo = true,
				WithSellPromoSpecial = true,
				WithSuppRefPromo = true,
				WithBillOfMaterials = true,
				WithImage = true,
				OnlyDefault = false
			};

			// The grid row holds only view fields, so the full model is read by ID before editing.
			var itemModel = _service.GetItem(itemRowModel.ID, itemsFilter).ItemModel;

			if (itemModel != null)
			{
				// After a successful save the row shows the item's view read back by its ID.
				// Cancelling or a failure leaves the grid as it is.
				if (addOrUpdate(new Wizard.Wizard_Item(itemModel, Labels.Item + " - " + itemModel.ItemCode + " - " + itemModel.ShortDescription, _client, _service), Labels.Edit_Img.ToBitmap()))
				{
					var savedView = _service.GetViewItem(itemRowModel.ID);
					if (savedView != null)
						_virtualNavigator.UpdateGrid(savedView);
				}
			}
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
		}
	}

	private void btnExportClick(object sender, RoutedEventArgs e)
	{
		// Export works on the grid as it stands, through the base page's Export.
		Export(_virtualNavigator);
	}

	private void btnDeleteTopClick(object sender, RoutedEventArgs e)
	{
		// Acts on the selected rows, not on the current row.
		List<ViewItemModel> listId = _virtualNavigator.GetSelectedRow(false).Cast<ViewItemModel>().ToList();

		// The confirmation shows the selected count; with nothing selected the user can still
		// confirm, and the count check below then skips the delete.
		if (!PopUp.ShowConfirmDelete(listId.Count))
		{
			return;
		}

		if (listId.Count > 0)
		{
			// One batch call deletes all selected IDs; success runs a full Search, which reloads
			// the grid with the current filter.
			if (_service.DeleteItems((listId.Select(s => s.ID)).ToArray()).Result)
			{
				Search();
			}
			else
			{
				PopUp x = new PopUp(TypePopUp.Error_Image_White, Labels.DeleteError, this, TextBlockDictionary.Button_Label, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
				x.ShowEx();
			}
		}
	}

	/// <summary>
	/// Opens the item wizard on an empty ItemModel; after a successful save a Search reloads the
	/// grid, which lists the new item only if it matches the current filter.
	/// </summary>
	private void btnAddClick(object sender, RoutedEventArgs e)
	{
		var logo = Labels.Edit_Img.ToBitmap();
		if (addOrUpdate(new Wizard.Wizard_Item(new ItemModel(), Labels.Items, _client, _service), logo))
		{
			Search();
		}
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
	/// Builds a saved item list from the same filter the grid uses, stamped with the current user's
	/// name; the empty shelf category and the null shelf code go to the service as given. On
	/// success the list is read back by its ID and opened in the list wizard under a window name
	/// that contains the ID, and if that read fails nothing is shown. A failed generation or a
	/// missing list ID shows an error.
	/// </summary>
	private void onGenerateList_Click(object sender, RoutedEventArgs e)
	{
		var filter = (ViewItemFilter)GetFilter();
		long? shelfCode = null;
		string shelfCategory = "";
		var r = _service.GenerateListFromFilter(filter, shelfCategory, shelfCode, GlobalProperty.Instance().Token.User.Username);
		if (r.Result && r.ListID != null)
		{
			var itemList = _service.GetItemList(r.ListID.Value);
			if (itemList.Result)
			{
				ShowWindows(typeof(Modules._ItemList.Wizard.Wizard_ItemList), $"ItemList{itemList.ItemListModel.ID}", _client, itemList.ItemListModel, Labels.EditItemList, Labels.itemlists_img.ToBitmap());
			}
		}
		else
		{
			PopUp x = new PopUp(TypePopUp.Error_Image_White, Labels.GenerationsFailed, this, TextBlockDictionary.Button_Label, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
			x.ShowEx();
		}
	}

	/// <summary>
	/// Acts only when at least one row is selected; otherwise the click does nothing. The wizard
	/// starts from an empty ItemBulkUpdateModel, and the model it returns is applied by the service
	/// to all selected IDs in one call. A null result or a false Result shows an error, and success
	/// runs Search.
	/// </summary>
	private void btnBulkUpdateList_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			var itemsRowModel = _virtualNavigator.GetSelectedRow(false).Cast<ViewItemModel>().ToList();

			if (itemsRowModel.Count > 0)
			{
				Wizard.Wizard_ItemBulkUpdate item = new Wizard.Wizard_ItemBulkUpdate(new ItemBulkUpdateModel(), Labels.ItemsBulkUpdate, _client, _service);

				PageWizard page = new PageWizard(this, item, Labels.ItemsBulkUpdate, Labels.Edit_Img.ToBitmap(), new CanSave(UtilityModules.CanSave), false, WindowsDictionary.Std_WIZ);

				// ShowDialog returns a nullable bool and .Value reads it directly; TryGetModel
				// must also succeed before anything is sent.
				if (page.ShowDialog().Value && page.TryGetModel(out ItemBulkUpdateModel updateModel))
				{
					var resultBulk = _service.BulkUpdateItems(itemsRowModel.Select(s => s.ID).ToArray(), updateModel, GlobalProperty.Instance().User);
					if (resultBulk?.Result ?? false)
					{
						Search();
					}
					else
					{
						PopUp x = new PopUp(TypePopUp.Error_Image_White, Labels.AddOrUpdateError, this, TextBlockDictionary.Button_Label, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
						x.ShowEx();
					}
				}
			}
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
		}
	}

	#region CRUD

	/// <summary>
	/// Shows the wizard modally and saves its ItemModel, returning true only when the service
	/// reports success. A failed save shows the general error and then the service's exception
	/// message, if there is one, and calls itself with the same wizard so the user sees it again.
	/// This repeats until a save succeeds, the dialog is cancelled or the model cannot be read. A
	/// cancelled dialog goes to OpenAfterWizard and returns false.
	/// </summary>
	private bool addOrUpdate(AncestralStepWizard ancestralStepWizard, Bitmap logo)
	{
		try
		{
			PageWizard page = new PageWizard(this, ancestralStepWizard, Labels.Items, logo, new CanSave(UtilityModules.CanSave), false, WindowsDictionary.Std_WIZ);
			if (page.ShowDialog().Value)
			{
				if (page.TryGetModel(out ItemModel itemModel))
				{
					var resultAddOrUpdate = _service.AddOrUpdateItem(itemModel);
					if (!resultAddOrUpdate.Result)
					{
						PopUp x = new PopUp(TypePopUp.Error_Image_White, Labels.AddOrUpdateError, this, TextBlockDictionary.Button_Label, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
						x.ShowEx();
						if (resultAddOrUpdate.Ex != null && !resultAddOrUpdate.Ex.Message.IsNullOrEmpties())
						{
							PopUp y = new PopUp(TypePopUp.Error_Image_White, resultAddOrUpdate.Ex.Message, this, TextBlockDictionary.Button_Label, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
							y.ShowEx();
						}
						return addOrUpdate(ancestralStepWizard, logo);
					}

					return true;
				}

				// Reached when the dialog was confirmed but TryGetModel could not give an
				// ItemModel.
				PopUp popUp = new PopUp(TypePopUp.Error_Image_White, Labels.AddOrUpdateError, this, TextBlockDictionary.Button_Label, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
				popUp.ShowEx();
				return false;
			}

			OpenAfterWizard(page);
			return false;
		}
		catch (Exception ex)
		{
			// Any exception while showing the wizard or saving is reported with the general error
			// and logged, and the method returns false.
			PopUp x = new PopUp(TypePopUp.Error_Image_White, Labels.AddOrUpdateError, this, TextBlockDictionary.Button_Label, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
			x.ShowEx();
			Logger.Error(ex);
		}

		return false;
	}

	#endregion

	/// <summary>
	/// Disposes the grid and drops the references to it and to the provider; no other fields are
	/// released here.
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

	#region import Export

	/// <summary>
	/// State shared by the five imports. A click handler sets the path and the progress bar, DoWork
	/// resets and fills the counters and the error list, and RunWorkerCompleted reads them. They
	/// are fields rather than locals so that the completion handler can see what DoWork left
	/// behind.
	/// </summary>
	private string _importFilePath;
	private PopUpProgressBar _progressBarRole;
	/// <summary>
	/// Lines for the error file; its first entry is the header line of the imported data.
	/// </summary>
	private List<string> _errorLine;
	private int _errorCount;
	/// <summary>
	/// Counts successful service calls; for barcodes that means one per barcode, not one per line.
	/// </summary>
	private int _lineImported;

	/// <summary>
	/// Yes to the template question writes a header-only CSV; any other answer, including closing
	/// the pop-up, goes to the file picker and then to the import.
	/// </summary>
	private void onImportItem_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			var popUp = new PopUp(TypePopUp.Controls_YesNo, Labels.CreateTemplate, null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
			popUp.ShowEx();
			if (popUp.DialogResult != null && popUp.DialogResult.Value)
			{
				using (SaveFileDialog saveFileDialog = new SaveFileDialog())
				{
					saveFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					saveFileDialog.RestoreDirectory = false;
					saveFileDialog.FileName = "TemplateItems";

					if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						string csvString = "";
						// The header lists the columns in the order DoWork reads them by index,
						// from ItemCode at field 0 to SxP at field 23; the brackets show the
						// format each field is expected in.
						csvString += "ItemCode;"; 
						csvString += "Description;"; 
						csvString += "Vat[00];";
						csvString += "UM[PZ=0,BT=1,LT=2,BU=3,KG=4,GR=5,CT=6,BL=7,CL=8,ES=9];";
						csvString += "PxC;";
						csvString += "PriceGroup;";
						csvString += "Currency[€=0, $=1];";
						csvString += "Price[0.00];";
						csvString += "Brand;";
						csvString += "SellType[0=Normal,1=Weighed, 2=Valued,3= WithDescr];";
						csvString += "Volume[0.00];";
						csvString += "Weigh[0.00]t;";
						csvString += "Heigh[0.00];";
						csvString += "Length[0.00];";
						csvString += "Thickness;";
						csvString += "SMax[0.00];";
						csvString += "SMin[0.00];";
						csvString += "MRP[0=no,1=yes];";
						csvString += "DepartmentCode[Int];";
						csvString += "DepartmentName;";
						csvString += "CategoryCode;";
						csvString += "CategoryName;";
						csvString += "CxS;";
						csvString += "SxP;";
						// The template is one line without a line break, and File.WriteAllText
						// replaces an existing file of the same name.
						File.WriteAllText(saveFileDialog.FileName, csvString);
					}
				}
			}
			else
			{
				using (OpenFileDialog openFileDialog = new OpenFileDialog())
				{
					openFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					openFileDialog.FilterIndex = 1;
					openFileDialog.RestoreDirectory = false;
					openFileDialog.Multiselect = true;
					if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						// Several files can be chosen; their paths are joined with '|' for
						// FileHelper.ReadImportFiles.
						_importFilePath = String.Join("|", openFileDialog.FileNames);
					}
					else
					{
						// Cancelling the picker leaves _importFilePath as it was and starts
						// nothing.
						return;
					}
				}

				// A new progress bar is made for each run, and DoWork reaches it through this
				// field for the cancel flag and the progress updates.
				_progressBarRole = new PopUpProgressBar(Labels.ImportItems, Labels.Import_Img.ToBitmap(), subscribeAction: true);
				_progressBarRole.DoWork += _progressBarRoleImportItem_DoWork;
				_progressBarRole.RunWorkerCompleted += _progressBarRoleImportItem_RunWorkerCompleted;
				_progressBarRole.StartWorker();
			}
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
		}
	}

	/// <summary>
	/// Shows the summary on the UI thread. If any line failed, it shows the error count and offers
	/// to save the error list, and the success count is not shown; with no failures it reports how
	/// many lines were imported. e.Cancelled is not read, so a cancelled run is reported the same
	/// way.
	/// </summary>
	private void _progressBarRoleImportItem_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
	{
		Dispatcher?.Invoke(() =>
		{
			if (_errorCount > 0)
			{
				var popUp = new PopUp(TypePopUp.OnlyText, string.Format(Labels.ErrorImportInLine, _errorCount), null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
				popUp.ShowEx();
				using (SaveFileDialog saveFileDialog = new SaveFileDialog())
				{
					saveFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					saveFileDialog.RestoreDirectory = false;
					saveFileDialog.FileName = "ErrorList";

					if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						// The error list starts with the imported file's header line, so the saved
						// file can be imported again as it is.
						File.WriteAllLines(saveFileDialog.FileName, _errorLine);
					}
				}
			}
			else
			{
				// ImportDone is formatted with the number of successful imports.
				var popUp = new PopUp(TypePopUp.Information, string.Format(Labels.ImportDone, _lineImported.ToString()), null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
				popUp.ShowEx();
			}
		});
	}

	/// <summary>
	/// Imports one item per data line. The data lines are parsed into ItemModel objects that list
	/// the slave IDs read before the loop, and each is sent to ImportItem. Parse failures and false
	/// or failing imports add the line to the error list, and the progress bar moves once per line,
	/// header included.
	/// </summary>
	private void _progressBarRoleImportItem_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
	{
		try
		{
			_lineImported = 0;
			// _importFilePath holds the selected file names joined with '|', and each file is
			// read in turn. Only the first file's header is kept, for the skip below.
			string[] lines = FileHelper.ReadImportFiles(_importFilePath);
			ItemModel item;
			string[] rowItem;
			int index = -1;
			// Each line, header included, advances the bar by 100 divided by the line count, so
			// the bar reaches 100 after the last line; for example, 4 lines give 25 per line. With
			// no lines the loop does not run and the value is unused.
			double onePerc = lines.Length == 0 ? 100 : (100d / lines.Length);
			// VAT rates, price groups and the server configuration are read once, so every line is
			// matched against the same snapshot.
			var vats = _service.GetVats();
			var priceGrp = _service.GetPriceGroups();
			var server = _service.GetServerConfig(new ServerConfigFilter(false, false));
			// Starts empty, so that on a non-server installation each item gets an empty server
			// map array.
			var slaves = new ServerSlaveModel[0];
			if (server.ServerType == ServerType.Server)
			{
				slaves = _service.GetServerSlaves(new ServerSlaveFilter(false, false) { All = true });
			}
			//skip first line
			_errorCount = 0;
			// The header line goes first, for the error file.
			_errorLine = lines.Take(1).ToList();
			foreach (var line in lines)
			{
				try
				{
					index++;
					// A cancel request sets e.Cancel here, but the line is still parsed; the check
					// before ImportItem is what skips the service call.
					if (_progressBarRole.CancellationPending)
					{
						e.Cancel = true;
					}

					// Index 0 is the header, and continue still runs the finally block, so the
					// header also advances the bar.
					if (index == 0)
					{
						continue;
					}

					// Fields are read by position. A row with fewer than 24 fields throws on a
					// missing index inside the try below and is counted as an error; a blank line
					// becomes a single empty field and fails the same way.
					rowItem = line.Split(';');
					Logger.Info($"{rowItem.Length}_{line}");
					if (rowItem.Length == 0) continue;
					try
					{
						// VAT is given as a percentage and matched against VatValue as a fraction
						// by exact equality. For example, '22' becomes 0.22 and picks the rate
						// whose VatValue is 0.22; with no match, vat stays null and the line
						// fails.
						var vatVal = rowItem[2].ToDouble() / 100;
						var vat = vats.FirstOrDefault(t => t.VatValue == vatVal);
						// Enum.Parse accepts a name or a number, so after ToUpper both 'kg' and
						// 'KG' parse as KG, while an unknown unit throws and fails the line.
						UMs? um = Enum.Parse(typeof(UMs), rowItem[3].ToUpper()).ToInt().ToEnum<UMs>();
						// The price group is matched by its exact, case-sensitive name without
						// trimming; with no match PriceTable stays null and the price in field 7
						// is not used.
						var priceGroup = priceGrp.FirstOrDefault(t => t.PriceGroup == rowItem[5]);
						// Euro is used unless the field parses as a Currencies value;
						// Enum.TryParse accepts names and numeric strings, so the template's '0'
						// and '1' are read as numbers.
						Currencies? currency = Currencies.Euro;
						if (!rowItem[6].IsNullOrEmpties() && Enum.TryParse(rowItem[6], out Currencies currencyValue))
						{
							currency = currencyValue;
						}
						// A VAT rate that matched nothing rejects the line here, before any model
						// is built.
						if (vat == null || um == null || currency == null)
						{
							_errorLine.Add(line);
							_errorCount += 1;
							continue;
						}
						// The description fills both Description and ShortDescription. Blank
						// numeric fields fall back to defaults: sell type and the size and stock
						// fields to 0, and CxS and SxP to 1. MRP is true only for exactly '1'.
						// Each new item is Standard and Active, without promotion, and is stamped
						// with the current user and time.
						item = new ItemModel
						{
							ItemCode = rowItem[0].Trim(),
							Description = rowItem[1].Trim(),
							ShortDescription = rowItem[1].Trim(),
							VatId = vat.ID,
							VatCode = vat.VatCode.Trim(),
							VatValue = vat.VatValue,
							UM = um.Value,
							PxC = rowItem[4].ToInt(),
							PriceTable = priceGroup != null
								? new[]
								{
									new PriceTableModel()
									{
										// A single price row in the matched group and currency,
										// with the price taken from field 7.
										PriceGroupID = priceGroup.ID,
										Currency = currency.Value,
										Price = rowItem[7].ToDouble(),
										CreatedBy = GlobalProperty.Instance().User,
										CreationDate = DateTime.Now,
										UpdateBy = GlobalProperty.Instance().User,
										UpdateDate = DateTime.Now,
									}
								}
								: null,
							Brand = rowItem[8].Trim(),
							SellType = rowItem[9].Trim().ToIntOrNull().ToEnumOrNull<StandardHelper.Enum.SellType>() ?? 0,
							ItemsType = ItemsType.Standard,
							ItemsState = ItemsState.Active,
							Volume = rowItem[10].ToDoubleOrNull() ?? 0,
							Weight = rowItem[11].ToDoubleOrNull() ?? 0,
							Height = rowItem[12].ToDoubleOrNull() ?? 0,
							Length = rowItem[13].ToDoubleOrNull() ?? 0,
							Thickness = rowItem[14].ToDoubleOrNull() ?? 0,
							Promo = false,
							SMax = rowItem[15].ToDoubleOrNull() ?? 0,
							SMin = rowItem[16].ToDoubleOrNull() ?? 0,
							MRP = rowItem[17] == "1",
							DepartmentId = rowItem[18].ToIntOrNull(),
							Department = rowItem[19].Trim(),
							CategoryAlias = rowItem[20].Trim(),
							CategoryNames = rowItem[21] ?? "",
							CxS = rowItem[22].ToIntOrNull() ?? 1,
							SxP = rowItem[23].ToIntOrNull() ?? 1,
							CreatedBy = GlobalProperty.Instance().User,
							CreationDate = DateTime.Now,
							UpdateBy = GlobalProperty.Instance().User,
							UpdateDate = DateTime.Now,
						};
						// One ServerMapModel per slave ID read before the loop; on a non-server
						// installation the loop adds none.
						var itemServerMap = new List<ServerMapModel>();
						foreach (var slave in slaves)
						{
							itemServerMap.Add(new ServerMapModel()
							{
								ServerID = slave.ID
							});
						}
						item.ServerMaps = itemServerMap.ToArray();
					}
					catch (Exception ex)
					{
						Logger.Error(ex);
						_errorLine.Add(line);
						_errorCount++;
						continue;
					}

					// After a cancel request the remaining lines are still visited, parsed and
					// counted on the bar, but none of them reaches ImportItem.
					if (!_progressBarRole.CancellationPending)
					{
						try
						{
							// A false return and an exception both count the line as failed; only
							// a true return counts it as imported.
							var res = _service.ImportItem(item);
							if (!res)
							{
								_errorLine.Add(line);
								_errorCount++;
							}
							else
							{
								_lineImported++;
							}
						}
						catch (Exception ex)
						{
							Logger.Error(ex);
							_errorLine.Add(line);
							_errorCount++;
						}
					}
					else
					{
						e.Cancel = true;
					}
				}
				catch (Exception ex)
				{
					// This catch only logs, so an error that reaches it is not added to the error
					// list or the count.
					Logger.Error(ex);
				}
				finally
				{
					// Update the progress bar
					_progressBarRole.Inc(onePerc);
					// Shows the running index of the line just handled, with 0 for the header.
					_progressBarRole.CurrentOperation = string.Format(Labels.CurrentOperation, index);
				}
			}
		}
		catch (Exception ex)
		{
			// An error outside the per-line handling, such as reading the files or the reference
			// data, cancels the run; items already sent stay imported, since each was its own
			// service call.
			e.Cancel = true;
			Logger.Error(ex);
		}
	}

	/// <summary>
	/// Same flow as the item import, with a three-column template; DialogResult ?? false treats a
	/// closed pop-up as No.
	/// </summary>
	private void onImportBarcodes_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			var popUp = new PopUp(TypePopUp.Controls_YesNo, Labels.CreateTemplate, null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
			popUp.ShowEx();
			if (popUp.DialogResult ?? false)
			{
				using (SaveFileDialog saveFileDialog = new SaveFileDialog())
				{
					saveFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					saveFileDialog.RestoreDirectory = false;
					saveFileDialog.FileName = "TemplateBarcodes";

					if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						string csvString = "";
						csvString += "ItemCode;"; //0
						csvString += "Barcode;"; //1
						csvString += "Multiplier;"; //2
						File.WriteAllText(saveFileDialog.FileName, csvString);
					}
				}
			}
			else
			{
				using (OpenFileDialog openFileDialog = new OpenFileDialog())
				{
					openFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					openFileDialog.FilterIndex = 1;
					openFileDialog.RestoreDirectory = false;
					openFileDialog.Multiselect = true;
					if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						_importFilePath = String.Join("|", openFileDialog.FileNames);
					}
					else
					{
						return;
					}
				}

				// The new progress bar replaces the field, so this run's DoWork reads this bar.
				_progressBarRole = new PopUpProgressBar(Labels.ImportBarcodes, Labels.Import_Img.ToBitmap(), subscribeAction: true);
				_progressBarRole.DoWork += _progressBarRoleImportBarcode_DoWork;
				_progressBarRole.RunWorkerCompleted += _progressBarRoleImportBarcodes_RunWorkerCompleted;
				_progressBarRole.StartWorker();
			}
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
		}
	}

	/// <summary>
	/// Same summary as the item import; here the success count is the number of barcodes imported.
	/// </summary>
	private void _progressBarRoleImportBarcodes_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
	{
		Dispatcher?.Invoke(() =>
		{
			if (_errorCount > 0)
			{
				var popUp = new PopUp(TypePopUp.OnlyText, string.Format(Labels.ErrorImportInLine, _errorCount), null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
				popUp.ShowEx();
				using (SaveFileDialog saveFileDialog = new SaveFileDialog())
				{
					saveFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					saveFileDialog.RestoreDirectory = false;
					saveFileDialog.FileName = "ErrorList";

					if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						File.WriteAllLines(saveFileDialog.FileName, _errorLine);
					}
				}
			}
			else
			{
				var popUp = new PopUp(TypePopUp.Information, string.Format(Labels.ImportDone, _lineImported.ToString()), null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
				popUp.ShowEx();
			}
		});
	}

	/// <summary>
	/// Imports barcodes. Field 1 can hold several comma-separated barcodes, and each one is sent as
	/// its own BarcodeImportModel with the line's item code and multiplier; for example, 'A100;111,
	/// 222;2' makes two calls, for '111' and '222', each with multiplier 2. A line whose barcodes
	/// fail more than once appears in the error list that many times.
	/// </summary>
	private void _progressBarRoleImportBarcode_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
	{
		_lineImported = 0;
		string[] lines = FileHelper.ReadImportFiles(_importFilePath);
		string[] rowItem;
		BarcodeImportModel barcode;
		int index = -1;
		// Same progress step as the item import: 100 divided by the line count, header included.
		double onePerc = lines.Length == 0 ? 100 : (100d / lines.Length);
		_errorCount = 0;
		// The header line goes first, for the error file.
		_errorLine = lines.Take(1).ToList();
		foreach (var line in lines)
		{
			try
			{
				index++;
				// The header still advances the bar, since continue runs the finally block.
				if (index == 0) continue;
				rowItem = line.Split(';');
				// The trim before the split only strips the ends of the whole field; the
				// per-barcode trim below handles the spaces between barcodes.
				var barcodes = rowItem[1].Trim().Split(',');
				// Each barcode is trimmed, so spaces after the commas do not become part of it.
				foreach (var barc in barcodes)
				{
					try
					{
						// Item code and multiplier are read again for each barcode, so a missing
						// or bad multiplier fails each barcode of the line separately.
						barcode = new BarcodeImportModel()
						{
							ItemCode = rowItem[0].Trim(),
							Barcode = barc.Trim(),
							Multiplier = rowItem[2].ToInt(),
							CreatedBy = GlobalProperty.Instance().User,
							CreationDate = DateTime.Now,
							UpdateBy = GlobalProperty.Instance().User,
							UpdateDate = DateTime.Now,
							_IsImport = true
						};
					}
					catch (Exception ex)
					{
						Logger.Error(ex);
						_errorLine.Add(line);
						_errorCount++;
						continue;
					}

					// After a cancel request the remaining barcodes and lines are still visited,
					// but none is sent.
					if (!_progressBarRole.CancellationPending)
					{
						try
						{
							var res = _service.ImportBarcodes(barcode);
							if (!res)
							{
								_errorLine.Add(line);
								_errorCount++;
							}
							else
							{
								_lineImported++;
							}
						}
						catch (Exception ex)
						{
							Logger.Error(ex);
							_errorLine.Add(line);
							_errorCount++;
						}
					}
					else
					{
						e.Cancel = true;
					}
				}
			}
			catch (Exception ex)
			{
				// A line without field 1 fails here before any barcode is tried, so it is logged,
				// added to the error list and counted once.
				Logger.Error(ex);
				_errorLine.Add(line);
				_errorCount++;
			}
			finally
			{
				// Update the progress bar
				_progressBarRole.Inc(onePerc);
				_progressBarRole.CurrentOperation = string.Format(Labels.CurrentOperation, index);
			}
		}
	}

	/// <summary>
	/// Same flow as the other imports, with a five-column supplier reference template.
	/// </summary>
	private void onImportSuppRef_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			var popUp = new PopUp(TypePopUp.Controls_YesNo, Labels.CreateTemplate, null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
			popUp.ShowEx();
			if (popUp.DialogResult != null && popUp.DialogResult.Value)
			{
				using (SaveFileDialog saveFileDialog = new SaveFileDialog())
				{
					saveFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					saveFileDialog.RestoreDirectory = false;
					saveFileDialog.FileName = "TemplateSupplierReferences";

					if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						string csvString = "";
						csvString += "ItemCode;"; //0
						csvString += "Supplier;"; //1
						csvString += "Reference;"; //2
						csvString += "ListPrice[0.00];"; //3
						csvString += "LastPrice[0.00];"; //4
						File.WriteAllText(saveFileDialog.FileName, csvString);
					}
				}
			}
			else
			{
				using (OpenFileDialog openFileDialog = new OpenFileDialog())
				{
					openFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					openFileDialog.FilterIndex = 1;
					openFileDialog.RestoreDirectory = false;
					openFileDialog.Multiselect = true;
					if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						_importFilePath = String.Join("|", openFileDialog.FileNames);
					}
					else
					{
						return;
					}
				}

				_progressBarRole = new PopUpProgressBar(Labels.ImportSuppRef, Labels.Import_Img.ToBitmap(), subscribeAction: true);
				_progressBarRole.DoWork += _progressBarRoleImportSuppRef_DoWork;
				_progressBarRole.RunWorkerCompleted += _progressBarRoleImportSuppRef_RunWorkerCompleted;
				_progressBarRole.StartWorker();
			}
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
		}
	}

	/// <summary>
	/// Same summary as the item import, for supplier references.
	/// </summary>
	private void _progressBarRoleImportSuppRef_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
	{
		Dispatcher?.Invoke(() =>
		{
			if (_errorCount > 0)
			{
				var popUp = new PopUp(TypePopUp.OnlyText, string.Format(Labels.ErrorImportInLine, _errorCount), null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
				popUp.ShowEx();
				using (SaveFileDialog saveFileDialog = new SaveFileDialog())
				{
					saveFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					saveFileDialog.RestoreDirectory = false;
					saveFileDialog.FileName = "ErrorList";

					if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						File.WriteAllLines(saveFileDialog.FileName, _errorLine);
					}
				}
			}
			else
			{
				var popUp = new PopUp(TypePopUp.Information, string.Format(Labels.ImportDone, _lineImported.ToString()), null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
				popUp.ShowEx();
			}
		});
	}

	/// <summary>
	/// Imports one supplier reference per line: item code, supplier and reference as trimmed text,
	/// and list and last price as numbers. A missing field or an unreadable price fails the line in
	/// the inner catch, before any service call; a false or failing ImportSuppRef also counts as an
	/// error.
	/// </summary>
	private void _progressBarRoleImportSuppRef_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
	{
		_lineImported = 0;
		string[] lines = FileHelper.ReadImportFiles(_importFilePath);
		string[] rowItem;
		SupplierReferenceModel supplierReferenceModel;
		int index = -1;
		// Same progress step as the other imports: 100 divided by the line count, header included.
		double onePerc = lines.Length == 0 ? 100 : (100d / lines.Length);
		_errorCount = 0;
		// The header line goes first, for the error file.
		_errorLine = lines.Take(1).ToList();
		foreach (var line in lines)
		{
			try
			{
				index++;
				if (index == 0)
				{
					continue;
				}

				rowItem = line.Split(';');
				try
				{
					supplierReferenceModel = new SupplierReferenceModel()
					{
						ItemCode = rowItem[0].Trim(),
						Supplier = rowItem[1].Trim(),
						Reference = rowItem[2].Trim(),
						ListPrice = rowItem[3].ToDouble(),
						LastPrice = rowItem[4].ToDouble(),
						CreatedBy = GlobalProperty.Instance().User,
						CreationDate = DateTime.Now,
						UpdateBy = GlobalProperty.Instance().User,
						UpdateDate = DateTime.Now,
					};
				}
				catch (Exception ex)
				{
					Logger.Error(ex);
					_errorLine.Add(line);
					_errorCount++;
					continue;
				}

				// After a cancel request the remaining lines are still visited, but none is sent.
				if (!_progressBarRole.CancellationPending)
				{
					try
					{
						var res = _service.ImportSuppRef(supplierReferenceModel);
						if (!res)
						{
							_errorLine.Add(line);
							_errorCount++;
						}
						else
						{
							_lineImported++;
						}
					}
					catch (Exception ex)
					{
						Logger.Error(ex);
						_errorLine.Add(line);
						_errorCount++;
					}
				}
				else
				{
					e.Cancel = true;
				}
			}
			catch (Exception ex)
			{
				// This catch only logs, so an error that reaches it is not added to the error list
				// or the count.
				Logger.Error(ex);
			}
			finally
			{
				// Update the progress bar
				_progressBarRole.Inc(onePerc);
				_progressBarRole.CurrentOperation = string.Format(Labels.CurrentOperation, index);
			}
		}
	}

	/// <summary>
	/// Same flow as the other imports, with a three-column template of item code, price group name
	/// and price.
	/// </summary>
	private void onImportItemPrice_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			var popUp = new PopUp(TypePopUp.Controls_YesNo, Labels.CreateTemplate, null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
			popUp.ShowEx();
			if (popUp.DialogResult != null && popUp.DialogResult.Value)
			{
				using (SaveFileDialog saveFileDialog = new SaveFileDialog())
				{
					saveFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					saveFileDialog.RestoreDirectory = false;
					saveFileDialog.FileName = "TemplateItemPrice";

					if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						string csvString = "";
						csvString += "ItemCode;"; //0
						csvString += "PriceGroup;"; //1
						csvString += "Price[0.00];"; //2
						File.WriteAllText(saveFileDialog.FileName, csvString);
					}
				}
			}
			else
			{
				using (OpenFileDialog openFileDialog = new OpenFileDialog())
				{
					openFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					openFileDialog.FilterIndex = 1;
					openFileDialog.RestoreDirectory = false;
					openFileDialog.Multiselect = true;
					if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						_importFilePath = String.Join("|", openFileDialog.FileNames);
					}
					else
					{
						return;
					}
				}

				_progressBarRole = new PopUpProgressBar(Labels.ImportItemPrice, Labels.Import_Img.ToBitmap(), subscribeAction: true);
				_progressBarRole.DoWork += _progressBarRoleImportItemPrice_DoWork;
				_progressBarRole.RunWorkerCompleted += _progressBarRoleImportItemPrice_RunWorkerCompleted;
				_progressBarRole.StartWorker();
			}
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
		}
	}

	/// <summary>
	/// Same summary as the item import, for prices.
	/// </summary>
	private void _progressBarRoleImportItemPrice_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
	{
		Dispatcher?.Invoke(() =>
		{
			if (_errorCount > 0)
			{
				var popUp = new PopUp(TypePopUp.OnlyText, string.Format(Labels.ErrorImportInLine, _errorCount), null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
				popUp.ShowEx();
				using (SaveFileDialog saveFileDialog = new SaveFileDialog())
				{
					saveFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					saveFileDialog.RestoreDirectory = false;
					saveFileDialog.FileName = "ErrorList";

					if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						File.WriteAllLines(saveFileDialog.FileName, _errorLine);
					}
				}
			}
			else
			{
				var popUp = new PopUp(TypePopUp.Information, string.Format(Labels.ImportDone, _lineImported.ToString()), null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
				popUp.ShowEx();
			}
		});
	}

	/// <summary>
	/// Imports one price per line. The price group is sent by its trimmed name and is not matched
	/// against local data here, unlike in the item import; a missing field or an unreadable price
	/// fails the line before the service call.
	/// </summary>
	private void _progressBarRoleImportItemPrice_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
	{
		_lineImported = 0;
		string[] lines = FileHelper.ReadImportFiles(_importFilePath);
		string[] rowItem;
		PriceImportModel itemPriceModel;
		int index = -1;
		double onePerc = lines.Length == 0 ? 100 : (100d / lines.Length);
		_errorCount = 0;
		// The header line goes first, for the error file.
		_errorLine = lines.Take(1).ToList();
		foreach (var line in lines)
		{
			try
			{
				index++;
				if (index == 0)
				{
					continue;
				}

				rowItem = line.Split(';');
				try
				{
					itemPriceModel = new PriceImportModel()
					{
						ItemCode = rowItem[0].Trim(),
						PriceGroup = rowItem[1].Trim(),
						Price = rowItem[2].ToDouble(),
						CreatedBy = GlobalProperty.Instance().User,
						CreationDate = DateTime.Now,
						UpdateBy = GlobalProperty.Instance().User,
						UpdateDate = DateTime.Now,
					};
				}
				catch (Exception ex)
				{
					Logger.Error(ex);
					_errorLine.Add(line);
					_errorCount++;
					continue;
				}

				// After a cancel request the remaining lines are still visited, but none is sent.
				if (!_progressBarRole.CancellationPending)
				{
					try
					{
						var res = _service.ImportItemPrice(itemPriceModel);
						if (!res)
						{
							_errorLine.Add(line);
							_errorCount++;
						}
						else
						{
							_lineImported++;
						}
					}
					catch (Exception ex)
					{
						Logger.Error(ex);
						_errorLine.Add(line);
						_errorCount++;
					}
				}
				else
				{
					e.Cancel = true;
				}
			}
			catch (Exception ex)
			{
				// This catch only logs, so an error that reaches it is not added to the error list
				// or the count.
				Logger.Error(ex);
			}
			finally
			{
				// Update the progress bar
				_progressBarRole.Inc(onePerc);
				_progressBarRole.CurrentOperation = string.Format(Labels.CurrentOperation, index);
			}
		}
	}

	/// <summary>
	/// Same flow as the other imports, with a six-column PLU template whose header gives the
	/// accepted PLU type letters.
	/// </summary>
	private void onImportItemPlu_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			var popUp = new PopUp(TypePopUp.Controls_YesNo, Labels.CreateTemplate, null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
			popUp.ShowEx();
			if (popUp.DialogResult != null && popUp.DialogResult.Value)
			{
				using (SaveFileDialog saveFileDialog = new SaveFileDialog())
				{
					saveFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					saveFileDialog.RestoreDirectory = false;
					saveFileDialog.FileName = "TemplateItemPlu";

					if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						string csvString = "";
						csvString += "ItemCode;"; //0
						csvString += "BalanceGroup;"; //1
						csvString += "Plu;"; //2
						csvString += "UM[KG];"; //3
						csvString += "VariablePrice[0=false,1=true];"; //4
						csvString += "PluType[P=Prezzo,W=Peso];"; //5
						File.WriteAllText(saveFileDialog.FileName, csvString);
					}
				}
			}
			else
			{
				using (OpenFileDialog openFileDialog = new OpenFileDialog())
				{
					openFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					openFileDialog.FilterIndex = 1;
					openFileDialog.RestoreDirectory = false;
					openFileDialog.Multiselect = true;
					if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						_importFilePath = String.Join("|", openFileDialog.FileNames);
					}
					else
					{
						return;
					}
				}

				_progressBarRole = new PopUpProgressBar(Labels.ImportItemPlu, Labels.Import_Img.ToBitmap(), subscribeAction: true);
				_progressBarRole.DoWork += _progressBarRoleImportItemPlu_DoWork;
				_progressBarRole.RunWorkerCompleted += _progressBarRoleImportItemPlu_RunWorkerCompleted;
				_progressBarRole.StartWorker();
			}
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
		}
	}

	/// <summary>
	/// Same summary as the item import, for PLUs.
	/// </summary>
	private void _progressBarRoleImportItemPlu_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
	{
		Dispatcher?.Invoke(() =>
		{
			if (_errorCount > 0)
			{
				var popUp = new PopUp(TypePopUp.OnlyText, string.Format(Labels.ErrorImportInLine, _errorCount), null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
				popUp.ShowEx();
				using (SaveFileDialog saveFileDialog = new SaveFileDialog())
				{
					saveFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
					saveFileDialog.RestoreDirectory = false;
					saveFileDialog.FileName = "ErrorList";

					if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						File.WriteAllLines(saveFileDialog.FileName, _errorLine);
					}
				}
			}
			else
			{
				var popUp = new PopUp(TypePopUp.Information, string.Format(Labels.ImportDone, _lineImported.ToString()), null, TextBlockDictionary.Button_Label_Wrap, LabelDictionary.StackPanel_Generic, WindowsDictionary.Std_POPUP, null);
				popUp.ShowEx();
			}
		});
	}

	/// <summary>
	/// Imports one PLU per line. Balance group and PLU number must parse as integers, and the unit
	/// must parse as a UMs value after ToUpper. The variable-price flag is true only for '1' after
	/// trimming.
	/// </summary>
	private void _progressBarRoleImportItemPlu_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
	{
		_lineImported = 0;
		string[] lines = FileHelper.ReadImportFiles(_importFilePath);
		string[] rowItem;
		PluImportModel itemPluModel;
		int index = -1;
		double onePerc = lines.Length == 0 ? 100 : (100d / lines.Length);
		_errorCount = 0;
		// The header line goes first, for the error file.
		_errorLine = lines.Take(1).ToList();
		foreach (var line in lines)
		{
			try
			{
				index++;
				if (index == 0)
				{
					continue;
				}

				rowItem = line.Split(';');
				// The unit, the variable-price flag and the PLU type are parsed outside the inner
				// try. A bad unit here is caught by the outer catch, which logs it and adds the
				// line to the error list and the error count.
				var um = Enum.Parse(typeof(UMs), rowItem[3].ToUpper()).ToInt().ToEnum<UMs>(); //3
				var varPriceValue = rowItem[4].Trim() == "1"; //4
				PluType pluType;//5
				// The comparison is exact and untrimmed: only 'P' gives a price PLU, and any other
				// value, including 'p', ' P' or an empty field, gives a weight PLU.
				if (rowItem[5] == "P")
					pluType = PluType.Price;
				else
					pluType = PluType.Weight;

				try
				{
					itemPluModel = new PluImportModel()
					{
						ItemCode = rowItem[0].Trim(),
						BalanceGroup = rowItem[1].ToInt(),
						PLU = rowItem[2].ToInt(),
						ItemUm = um,
						VariablePrice = varPriceValue,
						PluType = pluType,
						CreatedBy = GlobalProperty.Instance().User,
						CreationDate = DateTime.Now,
						UpdateBy = GlobalProperty.Instance().User,
						UpdateDate = DateTime.Now,
					};
				}
				catch (Exception ex)
				{
					Logger.Error(ex);
					_errorLine.Add(line);
					_errorCount++;
					// Update the progress bar
					_progressBarRole.Inc(onePerc);
					_progressBarRole.CurrentOperation = string.Format(Labels.CurrentOperation, index);
					continue;
				}

				// After a cancel request the remaining lines are still visited, but none is sent.
				if (!_progressBarRole.CancellationPending)
				{
					try
					{
						var res = _service.ImportItemPlu(itemPluModel);
						if (!res)
						{
							_errorLine.Add(line);
							_errorCount++;
						}
						else
						{
							_lineImported++;
						}
					}
					catch (Exception ex)
					{
						Logger.Error(ex);
						_errorLine.Add(line);
						_errorCount++;
					}
				}
				else
				{
					e.Cancel = true;
				}
			}
			catch (Exception ex)
			{
				// Also catches a line with fewer than six fields, since fields 3 to 5 are read
				// before the inner try; such a line is logged, added to the error list and counted
				// once.
				Logger.Error(ex);
				_errorLine.Add(line);
				_errorCount++;
			}
			finally
			{
				// Update the progress bar
				_progressBarRole.Inc(onePerc);
				// Shows the running index of the line just handled, with 0 for the header.
				_progressBarRole.CurrentOperation = string.Format(Labels.CurrentOperation, index);
			}
		}
	}

	#endregion
}
}
