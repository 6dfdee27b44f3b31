/*
 * Shows a selection window that lists documents in a virtualized grid, with a free-text filter and
 * a warehouse picker. The DocumentsFilter passed in fixes the document type and optional customer,
 * supplier and state constraints. GetFilter merges that filter with the current text and warehouse
 * choice each time the provider asks for data, and InitColumnsBinding uses the same filter to
 * decide which columns appear. The grid refreshes on load, on the Search button and on Return in
 * the filter box. The chosen document is exposed through SelectedItem or SelectedItems, set by
 * selection changes, by double click, or by setSelectedRows depending on the selection mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Client.ObjectProviders;
using Client.Services;
using Common;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.StringFormat;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.Virtualization;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using CynerenLabels._Labels;
using _Labels = CynerenLabels._Labels.Labels;

namespace ClientModule.CS_ObjectProviders.Discovery {
	public partial class DiscoveryDocuments : DiscoveryAncestral {
		#region Variables
		VirtualRepeater<DocumentsModel> _virtualNavigator;
		IItemsProvider<DocumentsModel> _provider;
		DocumentsFilter                _filter;
		WarehouseModel[] _warehouses;
		Service _service;
		public DocumentsModel       SelectedItem { get; set; }
		public DocumentsModel[]     SelectedItems { get; set; }
		#endregion

		#region Filters
		ComboBox _cmbWarehouse;
		#endregion
		#region Constructor
		public DiscoveryDocuments(SelectionMode selectionMode, CR_ClientManagerService.ClientManagerService clientManager, DocumentsFilter filter, bool doubleClickEnabled = false) {
			InitializeComponent();
			_service = new Service(clientManager);
			// This array is fetched once and shared by the warehouse filter combo and the
			// warehouse grid column.
			_warehouses = _service.GetWarehouses();
			DiscoveryInit(selectionMode, "Discovery Documents", WindowsDictionary.DISCOVERY);
			_filter = filter;
			// The provider calls GetFilter back when it fetches, so each refresh uses the control
			// values current at that moment.
			_provider = new DocumentsProvider(_service, new GetFilter(GetFilter));
			// The boolean is true only for Multiple mode, which pairs with the selector column
			// added in InitColumnsBinding.
			_virtualNavigator = new VirtualRepeater<DocumentsModel>(_provider, new VirtualRepeater<DocumentsModel>.InitColumnsBinding(InitColumnsBinding), 50, selectionMode == SelectionMode.Multiple, null);
			MainDockPanel.LastChildFill = true;
			MainDockPanel.Children.Add(_virtualNavigator);
			// Double click closes the window with the clicked document only when the caller
			// enables it.
			if (doubleClickEnabled) {
				_virtualNavigator.OnMouseDoubleClick += new VirtualRepeater<DocumentsModel>.OnMouseDoubleClickEvent(_virtualNavigator_OnMouseDoubleClick);
			}
			_virtualNavigator.OnSelectionChanged += new VirtualRepeater<DocumentsModel>.OnSelectionChangedEvent(_virtualNavigator_OnSelectionChanged);
			Filter.PreviewKeyDown += new KeyEventHandler(filterPreviewKeyDown);
			Button_Search.Click += new RoutedEventHandler(btnSearch_Click);
			Loaded += new RoutedEventHandler(onLoaded);
		}
		#endregion

		#region Add custom filters
		protected override void addCustomFilter(StackPanel stackPanel) {
			base.addCustomFilter(stackPanel);
			_cmbWarehouse = CiD.AddComboBox(_filterPanel, _Labels.Warehouse, LabelDictionary.FILTER); 			
			CiD.AddSource(_cmbWarehouse, _warehouses, "ID", "Warehouse");
		}
		#endregion
		#region Get Virtual Navigator
		protected override object GetVirtualNavigator() {
			return _virtualNavigator;
		}
		#endregion
		#region btnSearch_Click
		private void btnSearch_Click(object sender, RoutedEventArgs e) {
			_virtualNavigator.Refresh();
		}

		#endregion
		#region onLoaded
		private void onLoaded(object sender, RoutedEventArgs e) {
			_virtualNavigator.Refresh();
		}
		#endregion
		#region Get filter
		private GenericFilter GetFilter() {
			string filter = null;
			// Controls are read through Dispatcher.Invoke so this callback can be called from
			// whatever thread the provider uses. The text is lowercased, and blank text leaves
			// filter null.
			Dispatcher.Invoke((Action)(() => {
				if (Filter != null && !Filter.Text.IsNullOrEmpties()) {
					filter = Filter.Text.ToLower();
				}
			}));
			// The caller's filter must carry a DocumentType, since its Value is read here.
			var result = new DocumentsFilter(false, _filter.DocumentType.Value, false, false);
			// A warehouse fixed by the caller wins over the combo. For example, WarehouseId 3
			// ignores the combo, while a null WarehouseId falls back to the combo's selected ID
			// converted with ToLongOrNull.
			result.WarehouseId = _filter.WarehouseId.HasValue ? _filter.WarehouseId : Dispatcher.Invoke((Func<object>)(() => _cmbWarehouse.SelectedValue)).ToLongOrNull();
			// Each optional constraint is copied only when the caller set it; unset ones keep the
			// defaults of the newly built filter.
			if (_filter.CustomerId.HasValue) {
				result.CustomerId = _filter.CustomerId;
			}
			if (_filter.SupplierId.HasValue) {
				result.SupplierId = _filter.SupplierId;
			}
			if (_filter.Confirmed.HasValue) {
				result.Confirmed = _filter.Confirmed;
			}
			if (_filter.Closed.HasValue) {
				result.Closed = _filter.Closed;
			}
			if (_filter.Paid.HasValue) {
				result.Paid = _filter.Paid;
			}
			if (_filter.Associated.HasValue) {
				result.Associated = _filter.Associated;
			}
			if (_filter.ExcludeIDs != null) {
				result.ExcludeIDs = _filter.ExcludeIDs;
			}
			result.ForPayments = _filter.ForPayments;
			// The typed text filters on DocumentCode only when non-empty.
			if (!filter.IsNullOrEmpties()) {
				result.DocumentCode = filter;
			}
			return result;
		}
		#endregion
		#region InitColumnsBinding
		private void InitColumnsBinding(DataGrid gridView) {
			MessageDictonaryManager.Instance();
			
			// The checkbox selector column is added only in Multiple mode.
			if (SelectionMode == SelectionMode.Multiple) {
				SelectorColumn = new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler);
				gridView.Columns.Add(SelectorColumn);
			}
			gridView.Columns.Add(new DataGridColumnTxt("Date", _Labels.Date, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.YearMonthDay));
			// Supplier, customer, Paid and Associated columns appear only when the caller's filter
			// constrains that field, so the grid shows what the lookup is about.
			if (_filter.SupplierId.HasValue) {
				gridView.Columns.Add(new DataGridColumnTxt("_supplierLocal", _Labels.Supplier, new DataGridLength(1, DataGridLengthUnitType.Star), true));
			}
			if (_filter.CustomerId.HasValue) {
				gridView.Columns.Add(new DataGridColumnTxt("_customerLocal", _Labels.Customer, new DataGridLength(1, DataGridLengthUnitType.Star), true));
			}
			gridView.Columns.Add(new DataGridColumnTxt("DocumentCode", _Labels.DocumentCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));
			gridView.Columns.Add(new DataGridComboBoxColumnCustom("_warehouseId", _Labels.Warehouse, _warehouses, "Warehouse", "ID", new DataGridLength(1, DataGridLengthUnitType.Star)));
			if (_filter.Paid.HasValue) {
				gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Paid", _Labels.Paid, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, gridView));
			}
			if (_filter.Associated.HasValue) {
				gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Associated", _Labels.Associated, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, gridView));
			}
			gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Closed", _Labels.Closed, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, gridView));
			gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", _Labels.Confirmed, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, gridView));
			gridView.Columns.Add(new DataGridColumnTxt("Total", _Labels.Total, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn));
			// TotalToPaid is shown only for lookups made for payments.
			if (_filter.ForPayments) {
				gridView.Columns.Add(new DataGridColumnTxt("TotalToPaid", _Labels.TotalDocToPaid, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn));
			}
		}
		#endregion

		#region _virtualNavigator_OnMouseDoubleClick
		private void _virtualNavigator_OnMouseDoubleClick(object sender, MouseButtonEventArgs e) {
			// SelectedItem is cleared first, so a double click on anything other than a document
			// row leaves nothing selected.
			SelectedItem = null;
			if (sender is DataGrid) {
				if ((sender as DataGrid).SelectedItem is DocumentsModel) {
					SelectedItem = (sender as DataGrid).SelectedItem as DocumentsModel;
					// Closing is queued at Input priority, so it happens after the current mouse
					// event handler returns instead of inside it.
					Dispatcher.BeginInvoke((Action)(() => {
						DialogResult = true;
						Close();
					}), System.Windows.Threading.DispatcherPriority.Input);
				}
			}
		}
		#endregion
		#region _virtualNavigator_OnSelectionChanged
		private void _virtualNavigator_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
			// Cleared first so that a selection that is not a document leaves SelectedItem null
			// rather than stale.
			SelectedItem = null;
			if (sender is DataGrid) {
				if ((sender as DataGrid).SelectedItem is DocumentsModel) {
					SelectedItem = (sender as DataGrid).SelectedItem as DocumentsModel;
				}
			}
		}
		#endregion
		#region filterPreviewKeyDown
		private void filterPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
			// Return runs the search and is marked handled so the key goes no further.
			if (e.Key == Key.Return) {
				_virtualNavigator.Refresh();
				e.Handled = true;
			}
		}
		#endregion
		#region setSelectedRows
		/// <summary>
		/// Both outputs are reset, then filled from the repeater's selected rows: SelectedItem
		/// takes the first row in Single mode, and SelectedItems takes all rows otherwise. A null
		/// row list leaves both reset.
		/// </summary>
		protected override void setSelectedRows() {
			SelectedItem = null;
			SelectedItems = new DocumentsModel[0];
		
			List<DocumentsModel> selectedRows = _virtualNavigator.GetSelectedRow(false);
			if (selectedRows != null) {
				if (SelectionMode == SelectionMode.Single) {
					SelectedItem = selectedRows != null ? selectedRows.Cast<DocumentsModel>().First() : null;
				} else {					
					SelectedItems = selectedRows.Cast<DocumentsModel>().ToArray();
				}
			}
		}
		#endregion
		#region onDispose
		protected override void OnDispose() {
			// The repeater is disposed and references are dropped, so GetVirtualNavigator returns
			// null afterwards.
			_virtualNavigator.Dispose();
			_virtualNavigator = null;
			_provider = null;
		}
		#endregion
		#region onFinalize
		protected override void OnFinalize() { }
		#endregion
	}
}
