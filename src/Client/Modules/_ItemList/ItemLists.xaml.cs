/*
 * Shows item lists in a virtualized grid, filtered by a code box and a description box, with
 * toolbar and per-row actions to search, clear, add, edit, delete and export. The constructor
 * wraps the given ClientManagerService in a Service and passes it, together with the GetFilter
 * delegate, to an ItemListProvider; CreateVirtualNavigator then builds a VirtualRepeater over that
 * provider. The grid reads the filter boxes through GetFilter. Add and edit open Wizard_ItemList
 * through ShowWindows. Deletes call the service and then reload the repeater.
 */
using Client.ObjectProviders;
using Client.Services;
using CR_ClientManagerService;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using W = System.Windows;
using System.Windows.Media.TextFormatting;
using Common.Helper.Extention;
using Common;
using MessageDictionary = Common.MessageDictionary;
using CynerenLabels._Labels;
using Common.Helper;
using Common.Model;
using Common.Model.Filter;
using Microsoft.SqlServer.Server;
using System.ComponentModel;
using System.Threading.Tasks;
using Common.Service.ServiceHelper;
using Common.Service;
using SolteRel.Utility;
using Client.Modules._ItemList.Wizard;

namespace Client.Modules._ItemList
{
	public partial class ItemLists :PageAncestralNavigator
	{
		/// <summary>
		/// Both filter boxes stay null until CreateFastTabFilter creates them, which is why
		/// GetFilter and ClearFieldFilter check for null before reading or resetting them.
		/// </summary>
		private W.Controls.TextBox _txtItemListCode = null;
		private W.Controls.TextBox _txtDescription = null;
		private Service _service;
		/// <summary>
		/// Built in the constructor with GetFilter as a delegate, so the provider reads the filter
		/// values when it is called rather than when the page is constructed; set to null in
		/// OnDispose.
		/// </summary>
		private ItemListProvider _provider = null;
		private ClientManagerService _client;
		/// <summary>
		/// Created in CreateVirtualNavigator and used by search, clear, delete, edit and export;
		/// after OnDispose it is null, and only ClearFieldFilter guards against that with ?.
		/// </summary>
		protected VirtualRepeater<ItemListModel> _virtualNavigator;





		#region Properties & Variables
		public ItemLists(string namePage, ClientManagerService service) : base(Labels.ItemLists, Common.Helper.Extention.ByteArrayExtender.ToBitmap(Labels.itemlists_img), namePage, UtilityModules.CanAdd, UtilityModules.CanDelete)
		{
			this.InitializeComponent();
			this._client = service;
			this._service = new Service(service);
			_provider = new ItemListProvider(_service, GetFilter);

		}
		#endregion

		#region StartupPage & MenuComponents

		protected override void AfterLoad(object sender, EventArgs e)
		{
			base.AfterLoad(sender, e);
	  
		}
		#endregion

		#region ToolBox Components

		protected override void CreateButton(W.Controls.WrapPanel wrapPanel)
		{
			this._btnSearch = CiD.AddButton(wrapPanel, Labels.Search, Labels.Search_Img, ButtonDictionary.ToolBoxBt, ImageDictionary.ToolBoxBt, LabelDictionary.ToolBoxLblBt);
			this._btnSearch.Click += this.btnSearchClick;
			// As the WPF default button, Search is triggered when Enter is pressed inside the
			// page.
			this._btnSearch.IsDefault = true;

			this._btnClear = CiD.AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img, ButtonDictionary.ToolBoxBt, ImageDictionary.ToolBoxBt, LabelDictionary.ToolBoxLblBt);
			this._btnClear.Click += this.btnClearClick;

			this._btnAdd = CiD.AddButton(wrapPanel, Labels.Add, Labels.Add_Img, ButtonDictionary.ToolBoxBt, ImageDictionary.ToolBoxBt, LabelDictionary.ToolBoxLblBt);
			this._btnAdd.Click += this.btnAddClick;
			this._btnDeleteTop = CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img, ButtonDictionary.ToolBoxBt, ImageDictionary.ToolBoxBt, LabelDictionary.ToolBoxLblBt);
			this._btnDeleteTop.Click += this.btnDeleteTopClick;

			this._btnExport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img, ButtonDictionary.ToolBoxBt, ImageDictionary.ToolBoxBt, LabelDictionary.ToolBoxLblBt);
			this._btnExport.Click += this.btnExportClick;
		}


		protected override void CreateFastTabFilter(W.Controls.WrapPanel wrapPanel)
		{
			this._txtItemListCode = CiD.AddTextBox(wrapPanel,Labels.ItemListCode , TextBoxDictionary.Normal, LabelDictionary.Normal);
			this._txtDescription = CiD.AddTextBox(wrapPanel,Labels.Description , TextBoxDictionary.Normal, LabelDictionary.Normal);
		}
		#endregion

		#region ----- Database Year -----

		protected override void CreateVirtualNavigator()
		{
			// Takes the provider, this page's column setup, the value 100, true, and Search as a
			// callback.
			_virtualNavigator = new VirtualRepeater<ItemListModel>(_provider, InitColumnsBinding, 100,true, Search);
			
			base.DetailBlock.Children.Add(_virtualNavigator);
		}

		protected override void InitColumnsBinding(DataGridCustom gridView)
		{
			MessageDictionary.MessageDictonaryManager.Instance();
			// Select
			gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new W.Controls.DataGridLength(30, W.Controls.DataGridLengthUnitType.Pixel),
				false, true, gridView, SelectorHandler));
			// headers
			gridView.Columns.Add(new DataGridColumnTxt("ItemListCode", Labels.ItemListCode,
				new W.Controls.DataGridLength(1, W.Controls.DataGridLengthUnitType.Star), true
				, ""));

			gridView.Columns.Add(new DataGridColumnTxt("Description", Labels.Description,
				new W.Controls.DataGridLength(1, W.Controls.DataGridLengthUnitType.Star), true
				, ""));

			gridView.Columns.Add(new DataGridColumnTxt("ItemCount", Labels.ItemCount,
				new W.Controls.DataGridLength(1, W.Controls.DataGridLengthUnitType.Star), true
				, ""));

			// The edit and delete row buttons act on _virtualNavigator.CurrentItem, not on the
			// checkbox column bound to "Selected"; the toolbar delete uses the checkboxes instead.
			_btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new W.Controls.DataGridLength(50, W.Controls.DataGridLengthUnitType.Pixel), ButtonDictionary.Edit);
			gridView.Columns.Add(_btnEditRow);
			_btnEditRow.OnClick += btnEditRow;

			//delete
			_btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new W.Controls.DataGridLength(50, W.Controls.DataGridLengthUnitType.Pixel), ButtonDictionary.Edit);
			gridView.Columns.Add(_btnDeleteRow);
			_btnDeleteRow.OnClick += btnDeleteRow;
		}
		#endregion

		#region ----- Database Event -----
		/// <summary>
		/// Dispatcher.Invoke runs the lambda synchronously on the UI thread, so the text boxes can
		/// be read even when GetFilter is called from another thread, and both locals are set
		/// before the filter is built. For example, code "A1" and a description that
		/// IsNullOrEmpties accepts give ItemListFilter(false, "A1", null, false, false).
		/// </summary>
		protected override GenericFilter GetFilter()
		{
			string itemCode = null;
			string description = null;


			this.Dispatcher.Invoke(() =>
			{



				if (this._txtItemListCode != null && !this._txtItemListCode.Text.IsNullOrEmpties())
				{

					itemCode = this._txtItemListCode.Text;
				}
				if (this._txtDescription != null && !this._txtDescription.Text.IsNullOrEmpties())
				{

					description = this._txtDescription.Text;
				}
				
			});
			return new ItemListFilter(false, itemCode, description,false,false);

		}
		protected override void Search()
		{
			try
			{
				// Buttons are disabled for the duration of the refresh to stop a second search or
				// delete from starting while rows are loading; if Refresh throws, the catch logs
				// and the buttons are enabled again in finally.
				ButtonEnable(false);
				_virtualNavigator.Refresh();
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
		/// <summary>
		/// BeginInvoke queues the change on the UI thread without waiting, so this can be called
		/// from any thread. Queued calls run in order, so the enable from Search's finally block is
		/// applied after its disable.
		/// </summary>
		protected override void ButtonEnable(bool enable)
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{

				this._btnSearch.IsEnabled = enable;
				this._btnClear.IsEnabled = enable;

				this._btnAdd.IsEnabled = enable;
				this._btnDeleteTop.IsEnabled = enable;

				this._btnExport.IsEnabled = enable;
			}));
		}
		/// <summary>
		/// Setting Text to null empties each box. The repeater is then cleared, with no new search,
		/// so the grid stays empty until Search runs.
		/// </summary>
		protected override void ClearFieldFilter()
		{
			// Work Reset ALL
			if (this._txtItemListCode != null)
			{
				this._txtItemListCode.Text =null;
			}
			if (this._txtDescription != null)
			{
				this._txtDescription.Text =null;
			}


			
			this._virtualNavigator?.Clear();
		}

		protected override dynamic GetVirtualNavigator()
		{
			return this._virtualNavigator;
		}
		#endregion

		#region MainBTN click
		/// <summary>
		/// The user confirms before the current row is read. If there is no current row, nothing is
		/// deleted.
		/// </summary>
		private void btnDeleteRow(object sender, RoutedEventArgs e)
		{
			// Warning message: are you sure you want to Delete this row?
			if (!PopUp.ShowConfirmDelete())
			{
				return;
			}


			ItemListModel dbModel =_virtualNavigator.CurrentItem;


			if (dbModel != null)
			{
				// A true Result reloads the grid: Task.Run hops off the UI thread and BeginInvoke
				// brings the Refresh back onto it. A false Result shows the delete-error popup and
				// leaves the grid as it is.
				var delStatus = _service.DeleteItemLists(dbModel);
				if (delStatus.Result)
				{
					Task.Run(() => {

						this.Dispatcher.BeginInvoke(new Action(() =>
						{
							_virtualNavigator.Refresh();

						}));
					});
				}
				else
				{
					//Message Delete Error
					var pop = new PopUp(TypePopUp.Information, Labels.DeleteError, this, TextBlockDictionary.Normal, LabelDictionary.FastTabItemBillPopUpLbl, WindowsDictionary.PopUp);
					pop.ShowEx();
				}
			}
		}
		private void btnEditRow(object sender, RoutedEventArgs e)
		{
			// Fetches the item list again by ID instead of using the grid row, so the wizard gets
			// the service's copy. CurrentItem is not null-checked here. The window key embeds the
			// ID, e.g. ID 7 gives "ItemList7".
			var get =_service.GetItemList(_virtualNavigator.CurrentItem.ID);
			var ItemListModel = get.ItemListModel;

		   
			if (ItemListModel != null)
			{
				ShowWindows(typeof(Wizard_ItemList), $"ItemList{_virtualNavigator.CurrentItem.ID}", _client, ItemListModel, Labels.EditItemList, Common.Helper.Extention.ByteArrayExtender.ToBitmap(Labels.itemlists_img));
			}

		}
		private void btnExportClick(object sender, RoutedEventArgs e)
		{
			this.Export(this._virtualNavigator);
		}
		private void btnDeleteTopClick(object sender, W.RoutedEventArgs e)
		{

			// Works on the checked rows. The confirmation shows their count, and if the count is
			// zero nothing happens after confirming.
			var selectedRows = _virtualNavigator.GetSelectedRow().Cast<ItemListModel>().ToList();

			if (!PopUp.ShowConfirmDelete(selectedRows.Count()))
			{
				return;
			}
			if (selectedRows.Count > 0)
			{
				var delStatus = _service.DeleteItemLists(selectedRows.ToArray());
				if (delStatus.Result)
				{
					// Unlike the single-row delete, success goes through Search, so the buttons
					// are disabled while the grid reloads.
					this.Search();
				}
				else
				{
					var pop = new PopUp(TypePopUp.Information, Labels.DeleteError, this, TextBlockDictionary.Normal, LabelDictionary.FastTabItemBillPopUpLbl, WindowsDictionary.PopUp);
					pop.ShowEx();
				}
			}
		}
		private void btnAddClick(object sender, W.RoutedEventArgs e)
		{
			// The interpolation inserts the literal 0, giving the key "Wizard_ItemList0", and the
			// wizard gets a new empty ItemListModel.
			ShowWindows(typeof(Wizard_ItemList), $"Wizard_ItemList{0}", _client, new ItemListModel(), Labels.AddItemList, Common.Helper.Extention.ByteArrayExtender.ToBitmap(Labels.itemlists_img));
		}

		private void btnClearClick(object sender, W.RoutedEventArgs e)
		{
			// Disables the buttons around the reset. Both calls queue through BeginInvoke, so the
			// enable is applied after the disable.
			ButtonEnable(false);
			ClearFieldFilter();
			ButtonEnable(true);
		}

		private void btnSearchClick(object sender, W.RoutedEventArgs e)
		{
			this.Search();
		}
		#endregion

		#region ---------- Prepair Before Remove Form ---------- 
		protected override void OnDispose()
		{
			// The repeater is disposed before the reference is dropped; the provider it used is
			// released after it.
			_virtualNavigator.Dispose();
			_virtualNavigator = null;

			

			_provider = null;
		}

		protected override void OnFinalize()
		{
		}
		#endregion
	}
}
