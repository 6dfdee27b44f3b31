/*
 * Shows item value ledger entries in a virtualized grid, filtered by the text, combo, checkbox and
 * date controls on the page. The provider calls GetFilter for every fetch, so the grid always
 * reflects the current control values. Search refreshes the grid and then fills the summary panel
 * with totals from a background task that calls GetFilter again. A filter passed to the second
 * constructor is copied into the controls on the first GetFilter call and then dropped. The zoom
 * button on each row opens the entry's source document in a wizard chosen by its document type.
 */
#region

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Common;
using Common.BindingConverter;
using Common.Enum;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.ItemValueLeadgerEntry;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model.Internal;
using Common.StringFormat;
using StandardHelper;
using StandardHelper.Helper;
using CR_ClientManagerService;
using Client.ObjectProviders;
using Client.Services;
using Client.Modules._Documents.Wizard;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using SolteRel.Utility;
using _Labels = NerpLabels._Labels.Labels;
using System.Windows.Media;

#endregion

namespace Client.Modules._ItemValueLeadgerEntry;

/// <summary>
/// Logica di interazione per ItemValueLeadgerEntry.xaml
/// </summary>
public partial class ItemValueLeadgerEntry
{
	#region FILTER CONTROLS

	/******************************************/
	/*               FILTER                   */
	/******************************************/
	#region FILTER

	/******************************************/
	/*               TEXTBOX                  */
	/******************************************/
	#region TEXTBOX

	/// <summary>
	/// DocumentCode
	/// </summary>
	private TextBox _txtDocumentCode;

	/// <summary>
	/// ItemCode
	/// </summary>
	private TextBox _txtItemCode;

	/// <summary>
	/// Lot
	/// </summary>
	private TextBox _txtLot;

	/// <summary>
	/// Barcode
	/// </summary>
	private TextBox _txtBarcode;

	#endregion

	
	/******************************************/
	/*               COMBOBOX                  */
	/******************************************/
	#region COMBOBOX

	/// <summary>
	/// Warehouse
	/// </summary>
	private ComboBox _cmbWarehouse;

	/// <summary>
	/// Suppliers
	/// </summary>
	private ComboBox _cmbSuppliers;

	/// <summary>
	/// Entry type
	/// </summary>
	private ComboBox _cmbEntryType;

	#endregion

	
	/******************************************/
	/*               DATEPICKER               */
	/******************************************/
	#region DATEPICKER

	/// <summary>
	/// Date from
	/// </summary>
	private DatePicker _dtpDateFrom;

	/// <summary>
	/// Date To
	/// </summary>
	private DatePicker _dtpDateTo;

	#endregion

	/// <summary>
	/// Three-state box: GetFilter copies its nullable IsChecked into filter.Processed unchanged, so
	/// the indeterminate state sends null.
	/// </summary>
	private CheckBox _chkProcessed;
	#endregion

	#endregion

	#region STUFF

	/// <summary>
	/// Built once from the client in the constructor and shared by the grid provider, the combo
	/// providers, the summary call and the document lookups.
	/// </summary>
	private Service _service;
	
	/******************************************/
	/*    VIRTUALIZATION VIRTUALNAVIGATOR     */
	/******************************************/
	#region VIRTUALNAVIGATOR

	private VirtualRepeater<ItemValueLeadgerEntryModel> _virtualNavigator;
	/// <summary>
	/// Holds the GetFilter delegate rather than a filter snapshot, so each page it loads uses
	/// whatever the controls hold at that moment.
	/// </summary>
	private ItemValueLeadgerEntryProvider _provider;
	private ClientManagerService _client;
	//CustomButton
	private DataGridColumnButtonCustom _btnGoItem;

	#endregion

	#region Utility

	/// <summary>
	/// Set only by the filtering constructor, and set back to null by the first GetFilter call.
	/// </summary>
	private ItemValueLeadgerEntryFilter _startFilter;

	#endregion
	#endregion

	#region Constructor

	/// <summary>
	/// The provider receives the GetFilter method, not a filter, so it reads the controls only
	/// later, when they have been created.
	/// </summary>
	public ItemValueLeadgerEntry(string namePage, ClientManagerService client) : base(_Labels.ItemValueLedgerEntry, _Labels.ItemValueLedgerEntry_Img, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete, true)
	{
		InitializeComponent();
		_client = client;

		//Instance service API
		_service = new Service(_client);
		//Virtualization
		_provider = new ItemValueLeadgerEntryProvider(_service, GetFilter);
	}

	/// <summary>
	/// Runs the other constructor first, then stores the filter; the controls are not touched here,
	/// because GetFilter applies the filter on its first call.
	/// </summary>
	public ItemValueLeadgerEntry(string namePage, ClientManagerService client, ItemValueLeadgerEntryFilter filter) : this(namePage, client) => _startFilter = filter;

	#endregion

	#region Create

	/// <summary>
	/// AfterLoad
	/// </summary>
	protected override void AfterLoad(object sender, EventArgs e)
	{
		base.AfterLoad(sender, e);
	}

	/// <summary>
	/// Create Button
	/// </summary>
	protected override void CreateButton(WrapPanel wrapPanel)
	{
		//Search button
		_btnSearch = wrapPanel.AddButton(_Labels.Search, _Labels.Search_Img, ButtonDictionary.Invio, ImageDictionary.Invio, LabelDictionary.Invio);
		_btnSearch.Click += btnSearchClick;
		// Makes Enter run a search.
		_btnSearch.IsDefault = true;

		//Clear button
		_btnClear = wrapPanel.AddButton(_Labels.Clear, _Labels.Clear_Img, ButtonDictionary.Invio, ImageDictionary.Invio, LabelDictionary.Invio);
		_btnClear.Click += btnClearClick;

		//Export
		_btnExport = wrapPanel.AddButton(_Labels.Export, _Labels.Export_Img, ButtonDictionary.Invio, ImageDictionary.Invio, LabelDictionary.Invio);
		_btnExport.Click += btnExportClick;

	}

	/// <summary>
	/// CreateFastTabFilter
	/// </summary>
	protected override void CreateFastTabFilter(WrapPanel wrapPanel)
	{
		//Document Code
		_txtDocumentCode = wrapPanel.AddTextBox(_Labels.DocumentCode, TextBoxDictionary.Searchtext, LabelDictionary.Searchtext);

		//Item Code
		_txtItemCode = wrapPanel.AddTextBox(_Labels.ItemCode, TextBoxDictionary.Searchtext, LabelDictionary.Searchtext);

		// Barcode
		_txtBarcode = wrapPanel.AddTextBox(_Labels.Barcode, TextBoxDictionary.Searchtext, LabelDictionary.Searchtext);

		//Lot
		_txtLot = wrapPanel.AddTextBox(_Labels.Lot, TextBoxDictionary.Searchtext, LabelDictionary.Searchtext);

		//ComboBox Warehouse
		_cmbWarehouse = wrapPanel.AddVirtualComboBox<WarehouseModel>(_Labels.Warehouse, new WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID", LabelDictionary.Searchtext, ComboboxDictionary.Default);

		//Suppliers
		_cmbSuppliers = wrapPanel.AddVirtualComboBox<SupplierModel>(_Labels.Supplier, new SuppliersProvider(_service, getFilterSuppliers), 20, "Society", "ID", LabelDictionary.Searchtext, ComboboxDictionary.Default);

		// Entry Type
		_cmbEntryType = wrapPanel.AddComboBox(_Labels.EntryType, LabelDictionary.Searchtext, ComboboxDictionary.Default);
		// Fills the combo from the EntryType enum; GetFilter reads the choice back through
		// SelectedValue, converting it to int and then to EntryType.
		_cmbEntryType.AddSourceEnum(typeof(EntryType));

		// Processed
		_chkProcessed = wrapPanel.AddCheckBox(_Labels.Processed, LabelDictionary.Searchtext, hasThreeState: true);
		// Three-state: unchecked value means no filter
		_chkProcessed.IsThreeState = true;
		// Starts indeterminate, so the first search sends a null Processed value.
		_chkProcessed.IsChecked = null;

		//DataFrom
		_dtpDateFrom = wrapPanel.AddDatePicker(_Labels.DateFrom, LabelDictionary.Searchtext);

		//Dateto
		_dtpDateTo = wrapPanel.AddDatePicker(_Labels.DateTo, LabelDictionary.Searchtext);
	}

	/// <summary>
	/// CreateVirtualNavigator
	/// </summary>
	protected override void CreateVirtualNavigator()
	{
		// Search is handed to the repeater as a callback, and InitColumnsBinding builds its grid
		// columns.
		_virtualNavigator = new VirtualRepeater<ItemValueLeadgerEntryModel>(_provider, InitColumnsBinding, 100, true, Search);
		// DataGrid assignments
		DetailBlock.Children.Add(_virtualNavigator);
	}

	/// <summary>
	/// InitColumnsBinding
	/// </summary>
	protected override void InitColumnsBinding(DataGridCustom gridView)
	{
		var msgM = Common.MessageDictionary.MessageDictonaryManager.Instance();

		// Selected
		gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));

		//Entry Date 
		gridView.Columns.Add(new DataGridColumnTxt("EntryDate", _Labels.EntryDate, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.YearMonthDay));

		//Entry Type
		gridView.Columns.Add(new DataGridComboBoxColumnCustom("EntryType", _Labels.EntryType, VisualApplicationFramework.CiD.GetSourceEnum(typeof(EntryType)), "Display", "Value", new DataGridLength(1, DataGridLengthUnitType.Star), false, new BindConvKeyValueCmb(typeof(EntryType))));

		//Item Code 
		gridView.Columns.Add(new DataGridColumnTxt("ItemCode", _Labels.ItemCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));

		//Warehouse 
		gridView.Columns.Add(new DataGridColumnTxt("Warehouse", _Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), true));

		//Supplier 
		gridView.Columns.Add(new DataGridColumnTxt("Supplier", _Labels.Supplier, new DataGridLength(1, DataGridLengthUnitType.Star), true));
	
		//Document Type 
		gridView.Columns.Add(new DataGridColumnTxt("DocumentType", _Labels.DocumentType, new DataGridLength(1, DataGridLengthUnitType.Star), true, converter: new BindConvEnumToText(typeof(DocumentType))));
		
		//DocumentCode 
		gridView.Columns.Add(new DataGridColumnTxt("DocumentCode", _Labels.DocumentCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));

		//Documentquantity 
		gridView.Columns.Add(new DataGridColumnTxt("Quantity", _Labels.Quantity, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.Numeric2Digit));

		//Documentvalue 
		gridView.Columns.Add(new DataGridColumnTxt("Value", _Labels.Value, new DataGridLength(1, DataGridLengthUnitType.Star), true,  LR_StringFormat.CurrencyDateGridColumn));

		//Verification 
		gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Processed", _Labels.Processed, new DataGridLength(90, DataGridLengthUnitType.Pixel), true, false, gridView));

		// Button
		_btnGoItem = new DataGridColumnButtonCustom(_Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Zoom);
		// The column is kept in _btnGoItem so its click can be wired in the next step.
		gridView.Columns.Add(_btnGoItem);
		_btnGoItem.OnClick += btnGoItem_OnClick;

		// Row load event handler
		var gp = GlobalProperty.Instance();
		// Colours each row as it loads: unprocessed entries get the LineConfirmNotClose brush from
		// the global properties. Both branches assign a brush, so a row object loaded again for
		// another item never keeps an earlier colour.
		gridView.LoadingRow += (sender, e) =>
		{
			if (e.Row.Item is ItemValueLeadgerEntryModel model)
			{
				if (!model.Processed)
					e.Row.Background = gp.LineConfirmNotClose;
				else
					e.Row.Background = Brushes.White;
			}
		};

	}

	/// <summary>
	/// button enable
	/// </summary>
	protected override void ButtonEnable(bool enable)
	{
		//UI Thread
		Dispatcher.BeginInvoke(new Action(() =>
		{
			// These run through BeginInvoke, so ButtonEnable returns without waiting. The updates
			// take effect in the order they were queued.
			_btnSearch.IsEnabled = enable;
			_btnClear.IsEnabled = enable;
			_btnExport.IsEnabled = enable;

		}));
	}

	#endregion

	#region Overrides

	/// <summary>
	/// Clear field filter
	/// </summary>
	protected override void ClearFieldFilter()
	{

		// Each combo gets both Text and SelectedItem cleared, because GetFilter reads warehouse
		// and supplier through SelectedItem.
		_txtDocumentCode.Text = null;
		_txtItemCode.Text = null;
		_txtLot.Text = null;
		_txtBarcode.Text= null;
		_cmbWarehouse.Text = null;
		_cmbWarehouse.SelectedItem = null;
		_cmbSuppliers.Text = null;
		_cmbSuppliers.SelectedItem = null;
		_cmbEntryType.Text = null;
		_cmbEntryType.SelectedItem = null;
		_chkProcessed.IsChecked = null;
		// Date From is reset to the DateTimeHelper.GetFirstOfTheYears value rather than null, so a
		// cleared filter still carries a lower date bound.
		_dtpDateFrom.SelectedDate = DateTimeHelper.GetFirstOfTheYears();
		_dtpDateTo.SelectedDate = null;
		// The ?. skips clearing when the navigator is null, as it is after OnDispose.
		_virtualNavigator?.Clear();
	}

	/// <summary>
	/// GetFilter
	/// </summary>
	/// <returns></returns>
	protected override GenericFilter GetFilter()
	{
		// Runs on the UI thread through Invoke, because this is also called from the provider and
		// from the background task in loadSummary. Invoke is synchronous, so the built filter is
		// returned to that caller.
		return Dispatcher.Invoke(() =>
		{

			// Applied once: the start values go into the controls and are then read back below
			// like user input. After _startFilter is nulled, later searches use only what the user
			// has edited.
			if (_startFilter != null)
			{

				_txtDocumentCode.Text = _startFilter.DocumentCode;
				_txtItemCode.Text = _startFilter.ItemCode;
				_txtBarcode.Text = _startFilter.Barcode;
				_txtLot.Text = _startFilter.Lot;
				_chkProcessed.IsChecked = _startFilter.Processed;
				_dtpDateFrom.SelectedDate = _startFilter.FromDatetime;
				_dtpDateTo.SelectedDate = _startFilter.ToDatetime;
				_cmbEntryType.SelectedValue = _startFilter.EntryType;
				// Warehouse and supplier are set by SelectedValue but read back below through
				// SelectedItem. An ID therefore reaches the filter only when setting SelectedValue
				// selects a matching item in the combo.
				_cmbSuppliers.SelectedValue = _startFilter.SupplierId;
				_cmbWarehouse.SelectedValue = _startFilter.WarehouseId;

				_startFilter = null;
			}

			ItemValueLeadgerEntryFilter filter = new ItemValueLeadgerEntryFilter(false, false)
			{
				DocumentCode = _txtDocumentCode.Text,
				ItemCode = _txtItemCode.Text,
				Barcode = _txtBarcode.Text,
				Lot = _txtLot.Text
			};
			// Null when nothing is selected or the selected item is not of the expected model
			// type.
			filter.WarehouseId = (_cmbWarehouse.SelectedItem as WarehouseModel)?.ID;
			filter.SupplierId = (_cmbSuppliers.SelectedItem as SupplierModel)?.ID;
			// The ?. keeps EntryType null when no entry type is selected, instead of converting a
			// missing value.
			filter.EntryType = _cmbEntryType.SelectedValue?.ToInt().ToEnum<EntryType>();
			filter.Processed = _chkProcessed.IsChecked;
			filter.FromDatetime = _dtpDateFrom.SelectedDate;
			filter.ToDatetime = _dtpDateTo.SelectedDate;

			return filter;
		});

	}

	/// <summary>
	/// Method Search
	/// </summary>
	protected override void Search()
	{
		// Any exception is logged and the buttons are enabled again in finally.
		try
		{
			// The grid is refreshed first, then the totals are loaded. The finally block queues
			// the buttons to be re-enabled even if Refresh throws.
			ButtonEnable(false);
			// Costruisce il datagrid 
			_virtualNavigator.Refresh();

			// Starts a background task and returns at once, so the buttons are re-enabled before
			// the totals arrive. Exceptions inside that task are not caught by this try.
			loadSummary();
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
		}
		finally
		{
			ButtonEnable(true);
		}
	}

	private void loadSummary()
	{
		// Clears old totals synchronously on the UI thread before the task starts, so stale
		// figures never stay next to the new grid.
		Dispatcher?.Invoke(() =>
		{
			_wrapSummary.Children.Clear();
		});
		Task.Run(() =>
		{
			// Called on a worker thread; GetFilter moves to the UI thread to read the controls and
			// returns an ItemValueLeadgerEntryFilter, so the as cast yields that object.
			GetSummaryItemValueLegerEntryResponse res = _service.GetSummaryItemValueLegerEntry((object)GetFilter() as ItemValueLeadgerEntryFilter);

			// When the call reports failure, the summary panel stays empty.
			if (res.Result)
			{
				Dispatcher?.Invoke(() =>
				{
					// Custom format: digits are grouped by the literal spaces in the pattern, two
					// decimals are always shown with the current culture's separator, and " €" is
					// appended.
					string formatPrice = "# ### ##0.00 €";
					// The row count uses the same grouping without decimals or currency sign.
					_wrapSummary.AddDoubleLabelBaseStyle(_Labels.TotalRow, res.TotalItemLeadgerEntry.ToString("# ### ##0"));
					_wrapSummary.AddDoubleLabelBaseStyle(_Labels.TotalSellReversal, res.TotalSellReversal.ToString(formatPrice));
					_wrapSummary.AddDoubleLabelBaseStyle(_Labels.TotalPositiveAdjust, res.TotalPositiveAdjust.ToString(formatPrice));
					_wrapSummary.AddDoubleLabelBaseStyle(_Labels.TotalNegativeAdjust, res.TotalNegativeAdjust.ToString(formatPrice));
					_wrapSummary.AddDoubleLabelBaseStyle(_Labels.TotalBuyReturned, res.TotalBuyReturned.ToString(formatPrice));
					_wrapSummary.AddDoubleLabelBaseStyle(_Labels.TotalSellReturned, res.TotalSellReturned.ToString(formatPrice));
					_wrapSummary.AddDoubleLabelBaseStyle(_Labels.TotalSell, res.TotalSell.ToString(formatPrice));
					_wrapSummary.AddDoubleLabelBaseStyle(_Labels.TotalBuy, res.TotalBuy.ToString(formatPrice));
					_wrapSummary.AddDoubleLabelBaseStyle(_Labels.Total, res.Total.ToString(formatPrice));
				});
			}
		});
	}

	/// <summary>
	/// GetVirtualNavigator
	/// </summary>
	protected override object GetVirtualNavigator()
	{
		return _virtualNavigator;
	}

	/// <summary>
	/// CreateSummary
	/// </summary>
	/// <returns></returns>
	protected override WrapPanel CreateSummary()
	{
		// Keeps the panel the base class creates, so that loadSummary can clear and refill it.
		_wrapSummary = base.CreateSummary();

		return _wrapSummary;
	}

	#endregion

	#region Events

	private void btnGoItem_OnClick(object sender, RoutedEventArgs e)
	{
		// Does nothing when no row is current or the entry has no document; the entry's DocumentId
		// is what the wizards are opened for.
		if (_virtualNavigator.CurrentItem == null) return;

		if (_virtualNavigator.CurrentItem.DocumentId.HasValue)
		{
			// Fetches the full document. No window opens if the call fails or returns no model.
			var res = _service.GetDocument(_virtualNavigator.CurrentItem.DocumentId.Value, true);

			if (res.Result && res.DocumentModel != null)
			{
				// The window key joins the wizard type name and the document ID, for example
				// "Wizard_Inventory42" for document 42. Document types not listed here open
				// nothing.
				switch (_virtualNavigator.CurrentItem.DocumentType)
				{
					case DocumentType.Inventory:
						ShowWindows(typeof(Wizard_Inventory), $"{nameof(Wizard_Inventory)}{res.DocumentModel.ID}", res.DocumentModel, _Labels.EditInventory, _Labels.Inventary_Img.ToBitmap(), _client, _service);
						break;

					case DocumentType.SuppPackingSlip:
						ShowWindows(typeof(Wizard_SuppPackingSlip), $"{nameof(Wizard_SuppPackingSlip)}{res.DocumentModel.ID}", res.DocumentModel, _Labels.EditSuppPackingSlip, _Labels.SuppPackingSlip_Img.ToBitmap(), _client, _service);
						break;

					case DocumentType.SuppInvoice:
						ShowWindows(typeof(Wizard_SuppInvoice), $"{nameof(Wizard_SuppInvoice)}{res.DocumentModel.ID}", res.DocumentModel, _Labels.EditSuppInvoice, _Labels.SuppInvoice_Img.ToBitmap(), _client, _service);
						break;

					case DocumentType.CustPackingSlip:
						ShowWindows(typeof(Wizard_CustPackingSlip), $"{nameof(Wizard_CustPackingSlip)}{res.DocumentModel.ID}", res.DocumentModel, _Labels.EditCustPackingSlip, _Labels.CustPackingSlip_Img.ToBitmap(), _client, _service);
						break;

					case DocumentType.CustInvoice:
						ShowWindows(typeof(Wizard_CustInvoice), $"{nameof(Wizard_CustInvoice)}{res.DocumentModel.ID}", res.DocumentModel, _Labels.EditCustInvoice, _Labels.CustInvoice_Img.ToBitmap(), _client, _service);
						break;

					case DocumentType.WarehouseAdj:
						ShowWindows(typeof(Wizard_WarehouseAdj), $"{nameof(Wizard_WarehouseAdj)}{res.DocumentModel.ID}", res.DocumentModel, _Labels.EditWarehouseAdj, _Labels.WarehouseAdj_Img.ToBitmap(), _client, _service);
						break;

					// For this type the entry's own document line is loaded, filtered by document
					// ID and line ID, to see whether it belongs to a ticket.
					case DocumentType.SellCashBarrier:

						// Try to get document related ticket 
						var documentLines = _service.GetDocumentLines(new DocumentLinesFilter(_virtualNavigator.CurrentItem.DocumentId.Value) { ID = _virtualNavigator.CurrentItem.DocumentLineId }).DocumentLinesModels.FirstOrDefault();

						// Check if it's available 
						var idTicket = documentLines.DocLineTicketId;

						// With a ticket, the ticket header and lines open in a small dialog whose
						// key does not include any ID; the break then skips the document wizard
						// below.
						if (idTicket != null)
						{
							var resTicket = _service.GetSellCashTicket(idTicket.Value);
							ShowWindowsAsDialog(typeof(Wizard_SellCashBarrierTicket), $"{nameof(Wizard_SellCashBarrierTicket)}_Dialog", WindowsDictionary.Small, resTicket.TicketHeader, resTicket.TicketLines, _Labels.SellTicket, _Labels.SellCashBarrier_Img.ToBitmap(), _client, _service);
							break;
						}
						// Without a ticket, the document itself opens, as for the other types.
						ShowWindows(typeof(Wizard_SellCashBarrier), $"{nameof(Wizard_SellCashBarrier)}{res.DocumentModel.ID}", res.DocumentModel, _Labels.SellCashBarrier, _Labels.SellCashBarrier_Img.ToBitmap(), _client, _service);
						break;
				}
			}
		}
	}

	/// <summary>
	/// Export
	/// </summary>
	private void btnExportClick(object sender, RoutedEventArgs e)
	{
		// Hands the navigator itself to the base Export.
		Export(_virtualNavigator);
	}

	/// <summary>
	/// Event clear
	/// </summary>
	private void btnClearClick(object? sender, RoutedEventArgs e)
	{
		// Called on the UI thread, so both queued ButtonEnable updates run after ClearFieldFilter
		// returns, leaving the buttons enabled.
		ButtonEnable(false);
		ClearFieldFilter();
		ButtonEnable(true);
	}

	/// <summary>
	/// Event search
	/// </summary>
	private void btnSearchClick(object? sender, RoutedEventArgs e)
	{
		Search();
	}

	/// <summary>
	/// Called by WarehousesProvider to build the warehouse combo query. The null check covers calls
	/// made before AddVirtualComboBox has returned and assigned _cmbWarehouse. Once a warehouse is
	/// selected, its value becomes the ID filter.
	/// </summary>
	private WarehouseFilter getFilterWarehouse()
	{
		WarehouseFilter f = new WarehouseFilter(false, false);

		if (_cmbWarehouse != null)
			f.ID = _cmbWarehouse.SelectedValue.ToIntOrNull();

		return f;
	}

	/// <summary>
	/// Same pattern as getFilterWarehouse, for the supplier combo and SuppliersProvider.
	/// </summary>
	private SuppliersFilter getFilterSuppliers()
	{
		SuppliersFilter f = new SuppliersFilter("");

		if (_cmbSuppliers != null)
			f.ID = _cmbSuppliers.SelectedValue.ToIntOrNull();

		return f;
	}

	#endregion

	#region VirtualNavigator

	/// <summary>
	/// OnDispose
	/// </summary>
	protected override void OnDispose()
	{
		// Disposes the repeater and drops the references, so a later ClearFieldFilter skips the
		// grid through its null check.
		_virtualNavigator.Dispose();
		_virtualNavigator = null;

		_provider = null;
	}

	/// <summary>
	/// OnFinalize
	/// </summary>
	protected override void OnFinalize()
	{

	}

	#endregion

}
