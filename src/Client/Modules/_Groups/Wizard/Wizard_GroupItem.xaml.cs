/*
 * A WPF wizard page for editing one group: a code, a name and a list of item lines, each pointing
 * at an item by ElementID. The constructor takes the model, runs it through the base class's
 * autosave check and then draws the header and the detail grid, both bound to that model. The grid
 * shows a copy of the model's line list. Deleting a row, using the discovery window and validating
 * each copy the grid's list back into the model. Saving validates, sends the group to the service,
 * rebinds every control to the model the server returns and clears the change flags and the
 * autosave. Closing asks to save while the model or any line is still flagged as changed.
 */
using Client.Modules._Items.Wizard;
using Client.Services;
using ClientModule.CS_ObjectProviders.Discovery;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.Model.View;
using Common.Service.ServiceModel.Groups;
using CR_ClientManagerService;
using SolteRel.Utility;
using NerpLabels._Labels;
using StandardHelper.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using _Labels = NerpLabels._Labels.Labels;

namespace Client.Modules._Groups.Wizard
{
    public partial class Wizard_GroupItem : PageAncestralHeaderDetail
    {
        /// <summary>
        /// Returns the field, not a stored copy, so after save replaces _currModel the base class
        /// sees the server's returned model.
        /// </summary>
        protected override Models CurrentModel => _currModel;

        Services.Service _service;

        TabItem _tabGeneral;
        TabItem _tabRows;

        /// <summary>
        /// The group being edited. It is replaced twice: by the autosave check in the constructor
        /// and by the server's result in save. Any binding made against an earlier instance must be
        /// rebuilt after a replacement.
        /// </summary>
        GroupsModel _currModel;

        /// <summary>
        /// Kept only to hand on to the item wizard and the discovery window.
        /// </summary>
        ClientManagerService _client;

        DataGridCustom _dtgLine;
        TextBox  _txtGroupName;
        TextBox  _txtGroupCode;
        /// <summary>
        /// Read-only count of the group's lines. It is set once in DrawingHeader and refreshed only
        /// through updateHeader.
        /// </summary>
        TextBox  _txtGroupLengh;
        DataGridTextColumnCustom _colItemCode;
        DataGridTextColumnCustom _colDescription;
        DataGridColumnButtonCustom _deleteBtn;
        DataGridColumnButtonCustom _btnGoItem;
        Button _btnTakeCode;

        /// <summary>
        /// The base class receives title, logo and name. The model, client and service are stored
        /// before anything is drawn, because every drawing step reads them.
        /// </summary>
        public Wizard_GroupItem(string name, GroupsModel groupsModel, string title, System.Drawing.Bitmap logo, ClientManagerService client, Services.Service service) : base(title, logo, name)
        {
			InitializeComponent();

            this._currModel = groupsModel;
            this._client = client;
            _service = service;
            base.Topmost = false;

			// Must run after _currModel is assigned, because the lambda reads the field. It must
			// also run before the drawing calls, so that bindings attach to whatever instance the
			// autosave check returns (possibly a restored pending copy).
			_currModel = StartAutosaveAndCheckPending<GroupsModel>(() => _currModel);

			// Header before detail: the detail grid's delete and collection handlers call
			// updateHeader, which writes to the count box created in the header.
			DrawingHeader();
			DrawingDetail();

		}
		/// <summary>
		/// After the base load, focuses the code box and, on a worker thread, fills in a default
		/// group code when the group has none yet.
		/// </summary>
		protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            _txtGroupCode.Focus();

            // Runs off the UI thread so the numeration service call does not block the page.
            // Control updates are therefore marshalled back through the Dispatcher.
            Task.Run(() =>
            {
                var needSave = false;
                // An existing code is never overwritten. Only an empty one gets the default
                // series' next code.
                if (_currModel.GroupCode.IsNullOrEmpties())
                {
                    var defaultCode = _service.GetDefaultNumerationDefault(Common.Enum.NumerationType.GroupCode);
                    // Both checks are needed: a successful call can still carry no numeration
                    // model, and then nothing is assigned.
                    if (defaultCode.Result && defaultCode.NumerationsModel != null)
                    {
                        _currModel.GroupCode = defaultCode.NumerationsModel.GetNumerationCode();

                        // The model is changed from the worker thread, so the text box is also set
                        // explicitly on the UI thread rather than left to the binding.
                        base.Dispatcher?.Invoke(new System.Action(delegate ()
                        {
                            _txtGroupCode.Text = _currModel.GroupCode;
                        }));
                        needSave = true;
                    }
                }

                // DataChanged is raised only when a default code was actually written, so opening
                // a group that already has a code changes nothing.
                if (needSave)
                    _currModel.DataChanged();
            });
        }
        /// <summary>
        /// Builds the General tab: a code box with a button that picks a numeration series, a name
        /// box and the read-only line count.
        /// </summary>
        protected override void DrawingHeader()
        {

            _tabGeneral = CiD.AddTabItem(_tabHeader, _Labels.General, TabItemDictionary.RowStackPanel_TabItem);

            // Built from the inside out: the dock panel is added to the tab first, and each outer
            // call adds its panel into the one returned by the inner call, so _stackControll is
            // the innermost stack panel.
            var _stackControll = CiD.AddStackPanel(
                    CiD.AddWrapPanel(
                        CiD.AddStackPanel(
                            CiD.AddScrollView(
                                CiD.AddDockPanel(
                                  _tabGeneral,
                                  DockPanelDictionary.RowStackPanel_Grassetto)))));

            _txtGroupCode = CiD.AddTextBox(_stackControll, _Labels.GroupCode);
            // TwoWay binding writes typed text straight into GroupCode. save rebinds this box
            // after it replaces the model.
            CiD.AddBinding(_txtGroupCode, "GroupCode", TextBox.TextProperty, this._currModel, BindingMode.TwoWay, null, "", null);

            _btnTakeCode = CiD.AddButton(_stackControll, "", _Labels.Prefix_Img, ButtonDictionary.Small, ImageDictionary.Small);
            _btnTakeCode.Click += btnTakeCode_Clic;

            _txtGroupName = CiD.AddTextBox(_stackControll, _Labels.GroupName);
            _txtGroupName.MinWidth = 300;
            CiD.AddBinding(_txtGroupName, "GroupName", TextBox.TextProperty, this._currModel, BindingMode.TwoWay, null, "", null);

            _txtGroupLengh = CiD.AddTextBox(_stackControll, _Labels.ItemCount);
            _txtGroupLengh.IsReadOnly = true;
            // The count comes from the model's list at draw time. Later changes reach it only
            // through updateHeader.
            _txtGroupLengh.Text = _currModel.GroupLinesModel.Count.ToString();

            _currModel.DataChanged();

        }
        /// <summary>
        /// Fills the command bar with four buttons: save, delete, export and close.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {

            //Salva il documento
            _btnSave = CiD.AddButton(wrapPanel, _Labels.Save, _Labels.Save_Img, ButtonDictionary.Normal, ImageDictionary.Normal);
            _btnSave.Click += save_Click;
            //cancella il documento
            _btnDelete = CiD.AddButton(wrapPanel, _Labels.Delete, _Labels.Delete_Img, ButtonDictionary.Normal, ImageDictionary.Normal);
            _btnDelete.Click += delete_Click;
            _btnReport = CiD.AddButton(wrapPanel, _Labels.Export, _Labels.Export_Img, ButtonDictionary.Normal, ImageDictionary.Normal);
            _btnReport.Click += export_Click;
            //chiude la pagina
            _btnClose = CiD.AddButton(wrapPanel, _Labels.Close, _Labels.Close_Img, ButtonDictionary.Normal, ImageDictionary.Normal);
            _btnClose.Click += _btnClose_Click;
        }
        /// <summary>
        /// Builds the Lines tab: a grid whose item code column is editable and resolves codes to
        /// items, a read-only description, a zoom button that opens the item wizard and a delete
        /// button. On a head office server it also adds the server map tab.
        /// </summary>
        protected override void DrawingDetail()
        {
            _tabRows = CiD.AddTabItem(_tabDetail, _Labels.Line, TabItemDictionary.GridDetail_TabItem);

            _dtgLine = CiD.AddDataGrid(_tabRows, DataGridDictionary.AddRemove);


            // The editable column. Its filter matches on ElementCode, and its context menu offers
            // the discovery window through builderContextMenuItemRef.
            _colItemCode = new DataGridTextColumnCustom(
                nameof(GroupLinesModel.ElementCode),
                _Labels.ItemCode,
                new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine,
                (t, s) => f => FilterHelper.FilterCust((f as GroupLinesModel).ElementCode, t, s),
                colBindMode: BindingMode.TwoWay,
                updateSourceTrigger: System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                builderContextMenu: builderContextMenuItemRef,
                columClass: 0
                );

            // When the code cell loses focus, cOnLostFocus looks up the typed text and fills the
            // row from the matching item.
            _colItemCode.OnLostFocus += cOnLostFocus;
            _dtgLine.Columns.Add(_colItemCode);


            // Read-only: the description is only written by the item lookups, never typed.
            _colDescription = new DataGridTextColumnCustom(
                nameof(GroupLinesModel.ElementDescription),
                _Labels.Description,
                new DataGridLength(4, DataGridLengthUnitType.Star), _dtgLine,
                (t, s) => f => FilterHelper.FilterCust((f as GroupLinesModel).ElementDescription, t, s),
                isReadOnly: true,
                colBindMode: BindingMode.TwoWay,
                updateSourceTrigger: System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                builderContextMenu: null,
                columClass: 0
                );           
            _dtgLine.Columns.Add(_colDescription);

            _btnGoItem = new DataGridColumnButtonCustom(_Labels.Zoom_Img,
                new DataGridLength(50, DataGridLengthUnitType.Pixel),
                ButtonDictionary.SmallGrid,
                false);
            _dtgLine.Columns.Add(_btnGoItem);
            _btnGoItem.OnClick += _btnGoItem_OnClick;

            _deleteBtn = new DataGridColumnButtonCustom(_Labels.Delete_Img,
                new DataGridLength(50, DataGridLengthUnitType.Pixel),
                ButtonDictionary.SmallGrid,
                false);
            _dtgLine.Columns.Add(_deleteBtn);
            // The new-item placeholder row is not a GroupLinesModel, so it is excluded before the
            // cast. The row is removed by building a new list that leaves out the selected object
            // by reference, rather than by removing it in place.
            _deleteBtn.OnClick += (sender, e) =>
            {
                if (_dtgLine.SelectedItem != null && _dtgLine.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    _dtgLine.ItemsSource =
                        ((IEnumerable<GroupLinesModel>)_dtgLine.ItemsSource)
                            .Where(t => t != (GroupLinesModel)_dtgLine.SelectedItem)
                            .ToList();

                    // The model gets its own copy of the filtered grid list, so the count in
                    // updateHeader reflects the removal.
                    _currModel.GroupLinesModel = ((IEnumerable<GroupLinesModel>)_dtgLine.ItemsSource).ToList();

                    updateHeader();
                }
            };
            _dtgLine.RowEditEnding += dtgLine_RowEditEnding;
            _dtgLine.KeyDown += dtgLine_KeyDown;

            if (_currModel != null)
            {
                // The grid gets a copy of the model's list: the row objects are shared, but rows
                // added or removed in the grid reach the model only when a handler copies the list
                // back.
                _dtgLine.ItemsSource = _currModel.GroupLinesModel.ToList();

                // Refreshes the count whenever the default view of this first list reports a
                // change.
                CollectionViewSource.GetDefaultView(_dtgLine.ItemsSource).CollectionChanged += (sender, e) =>
                {
                    updateHeader();
                };
            }

            // Only a head office server loads the full slave server list and draws the server map
            // tab for this group.
            if (GlobalProperty.Instance().Token.ServerType == Common.Enum.ServerType.HeadOffice)
            {
                var serverMaps = _service.GetServerSlaves(new ServerSlaveFilter(false, false) { All = true });
                base.DrawingTabServerMap(serverMaps, _currModel);
            }

        }

        /// <summary>
        /// Returns false at the first rule that fails, after showing its popup. The rules are
        /// checked in order: the code is non-empty and at most 20 characters (so a 21-character
        /// code fails), the name is non-empty, and a slave server may not edit a group that carries
        /// a ServerID. Next, the update stamps are set and the grid's list is copied into the
        /// model. Only after that is each line checked, so a failing line leaves those changes in
        /// place.
        /// </summary>
        public bool Validate()
        {
            try
            {
                _dtgLine.ClearFilter();

                if (_txtGroupCode.Text.IsNullOrEmpties() || _txtGroupCode.Text.Length > 20)
                {
                    new PopUp(TypePopUp.Type_1, _Labels.GroupCodeNotValid).ShowEx();
                    return false;
                }

                if (_txtGroupName.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Type_1, _Labels.GroupNameNotValid).ShowEx(); ;
                    return false;
                }

                if (GlobalProperty.Instance().Token.ServerType == Common.Enum.ServerType.Slave)
                    if (_currModel.ServerID != null)
                    {
                        new PopUp(TypePopUp.Type_1, _Labels.CannotEditEntityFromHO).ShowEx(); ;
                        return false;
                    }

                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
                // Copies the grid's list, including rows typed into the grid since the last copy,
                // so that the line check and the later save both see it.
                _currModel.GroupLinesModel = ((IEnumerable<GroupLinesModel>)_dtgLine.ItemsSource).ToList();
                _currModel.ToSend = true;
                foreach (var currentLine in _currModel.GroupLinesModel)
                {
                    // A line needs both a code and a resolved item. A code typed without a
                    // matching item keeps ElementID at 0 and fails here.
                    if (currentLine.ElementCode.IsNullOrEmpties() || currentLine.ElementID == 0)
                    {
                        new PopUp(TypePopUp.Type_1, _Labels.ItemCodeNotValid).ShowEx(); ;
                        return false;
                    }
                }

                // The server map is applied to the model only once every check has passed.
                this.SetServerMap(_currModel);

                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and the model is reported as invalid, so save does not
                // go on to the service.
                Logger.Error(ex);
                return false;
            }
        }


        /// <summary>
        /// Lets the user pick a group-code numeration series and draw the next code from it. The
        /// series are listed in a combo box by PrefixSuffix, and the ID is the selected value.
        /// </summary>
        void btnTakeCode_Clic(object sender, RoutedEventArgs e)
        {
            try
            {
                var numerations = _service.GetItemPrefix(new NumerationsFilter(Common.Enum.NumerationType.GroupCode, "", "", null));
                if (numerations.Result)
                {
                    var numerationPopUp = new PopUp(TypePopUp.Type_3, _Labels.ChooseNumeration);
                    var cmbNumeration = CiD.AddComboBox(CiD.AddStackPanel(numerationPopUp.ControlWrapPanel, StackPanelDictionary.Small), Labels.Numerations, LabelDictionary.LabelBase, ComboboxDictionary.Normal);
                    CiD.AddSource(cmbNumeration, numerations.NumerationsModels, nameof(Common.Model.NumerationsModel.ID), nameof(Common.Model.NumerationsModel.PrefixSuffix));
                    numerationPopUp.ShowEx();

                    // Answering No, closing the chooser or picking no series leaves the current
                    // code untouched.
                    if (numerationPopUp.DialogResult != true || cmbNumeration.SelectedValue == null || cmbNumeration.SelectedItem == null)
                    {
                        return;
                    }

                    // Draws a new code from the chosen series. On success both the code and the
                    // series ID are stored on the model.
                    var newItemCode = _service.TakeNewItemCode(cmbNumeration.SelectedItem as NumerationsModel);
                    if (newItemCode.Result)
                    {
                        _currModel.GroupCode = newItemCode.NumerationsModel.GetNumerationCode();
                        _currModel.NumerationID = newItemCode.NumerationsModel.ID;
                        _currModel.DataChanged();
                    }
                    else
                    {
                        new PopUp(TypePopUp.Type_2, _Labels.GetInfoError).ShowEx();
                    }
                }
                else
                {
                    new PopUp(TypePopUp.Type_2, _Labels.GetInfoError).ShowEx();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// With a real line that has an item (ElementID &gt; 0) selected, loads that item into the
        /// item wizard. If the wizard is confirmed and the save succeeds, the row's code,
        /// description and ID are refreshed from the item's view. When the selection is the
        /// placeholder or a line with no item, a wizard for a new item opens instead; the new item
        /// is saved but not put into any row. With nothing selected, nothing happens.
        /// </summary>
        void _btnGoItem_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_dtgLine.SelectedItem != null)
            {
                if (_dtgLine.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    var currentLines = _dtgLine.SelectedItem as GroupLinesModel;
                    if (currentLines != null && currentLines.ElementID > 0)
                    {
                        var currentItem = _service.GetItem(
                                currentLines.ElementID,
                                new ItemsFilter(false, false, true)).ItemModel;

                        if (currentItem == null)
                            return;

                        var itemWizard = new Wizard_Item(
                            currentItem,
                            currentItem.ItemCode + " - " + currentItem.ShortDescription,
                            _client, _service);

                        var page = new PageWizard(this, itemWizard, Labels.Items, Labels.Items_Img, UtilityModules.CanSave, false);
                        // A cancelled dialog returns here, leaving the row and the item as they
                        // were.
                        if (!page.ShowDialog().Value)
                            return;

                        // The row is refreshed only when the wizard's model can be read and the
                        // service saves it. Either failure falls through to the error popup below.
                        if (page.TryGetModel<ItemModel>(out var item) && _service.AddOrUpdateItem(item).Result)
                        {
                            // The view reload supplies the description. If the view is not found
                            // the row keeps its old fields, but DataChanged is still raised.
                            var currView = _service.GetViewItem(item.ID, "", "");
                            if (currView != null)
                            {
                                currentLines.ElementDescription = currView.Description;
                                currentLines.ElementID = currView.ID;
                                currentLines.ElementCode = currView.ItemCode;
                            }
                            currentLines.DataChanged();
                            return;
                        }

                        new PopUp(TypePopUp.Type_2, _Labels.AddOrUpdateError, this).ShowEx();
                        return;
                    }

                }

                // Reached for the placeholder row or for a selected line with no item.
                var newItem = new ItemModel();

                var newItemWizard = new Wizard_Item(
                    newItem,
                    _Labels.NewItem,
                    _client, _service);

                var newItemPage = new PageWizard(this, newItemWizard, Labels.Items, Labels.Items_Img, UtilityModules.CanSave, false);
                if (newItemPage.ShowDialog().Value)
                {
                    if (newItemPage.TryGetModel<ItemModel>(out var savedItem))
                    {
                        var result = _service.AddOrUpdateItem(savedItem);
                        if (!result.Result)
                        {
                            new PopUp(TypePopUp.Type_2, _Labels.AddOrUpdateError, this).ShowEx();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Trims the text left in the code cell and searches first by barcode, then by item code.
        /// For example, " 123 " is looked up as "123" both ways. With no match, the row keeps
        /// whatever was typed, and its ElementID stays as it was.
        /// </summary>
        void cOnLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            var current = sender as System.Windows.Controls.TextBox;
            if (current != null)
                if (!current.Text.IsNullOrEmpties())
                {
                    var currentText = current.Text.Trim();
                    // CurrentItem is the row being edited, which is the row the cell belongs to.
                    var currentLine = _dtgLine.CurrentItem as GroupLinesModel;
                    if (currentLine != null)
                    {
                        var searchResult = _service.GetItem(new ItemsFilter(false, false, false) { Barcode = currentText }).ItemModel;
                        if (searchResult == null)
                            searchResult = _service.GetItem(new ItemsFilter(false, false, false) { ItemCode = currentText }).ItemModel;

                        if (searchResult == null)
                        {
                            return;
                        }

                        updateLineFromItem(currentLine, searchResult);

                    }
                }
        }

        /// <summary>
        /// Both item shapes funnel into the three-value overload, which writes description, ID and
        /// code and then raises DataChanged on the line.
        /// </summary>
        void updateLineFromItem(GroupLinesModel line, ItemModel item) => updateLineFromItem(line, item.ID, item.ItemCode, item.Description);
        void updateLineFromItem(GroupLinesModel line, ViewItemModel item) => updateLineFromItem(line, item.ID, item.ItemCode, item.Description);
        void updateLineFromItem(GroupLinesModel line, long itemID, string itemCode, string desc)
        {
            line.ElementDescription = desc;
            line.ElementID = itemID;
            line.ElementCode = itemCode;
            line.DataChanged();

                
        }

        /// <summary>
        /// F1 is marked as handled before the search runs, so the key is consumed even if the
        /// search throws. The exception is only logged.
        /// </summary>
        void dtgLine_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.F1)
                {
                    e.Handled = true;
                    if (sender is DataGrid)
                    {
                        searchAndPopulateFromItem();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Opens the discovery window in multiple-selection mode, seeded with the selected line's
        /// code. With several items confirmed, the list is rebuilt from the grid: the selected line
        /// is dropped only when it has no item, and each chosen item is appended unless a line
        /// already has its ID. With no multiple selection but a single SelectedItem, that item
        /// fills the selected line instead.
        /// </summary>
        void searchAndPopulateFromItem()
        {            
            if (_dtgLine.SelectedItem is GroupLinesModel selectedLine)
            {
                var newForm = new DiscoveryItem(System.Windows.Controls.SelectionMode.Multiple, _client, selectedLine.ElementCode);

                newForm.ShowEx();

                if (newForm == null)
                    return;

                if (newForm.DialogResult.GetValueOrDefault())
                {
                    if (newForm.SelectedItems != null && newForm.SelectedItems.Any())
                    {
                        // Keeps every other row, and keeps the selected row when it already points
                        // at an item. For example, with rows A (ID 5) and an empty selected row,
                        // choosing items 5 and 7 yields A and a new row for 7: the empty row is
                        // dropped and 5 is skipped as a duplicate.
                        _currModel.GroupLinesModel = ((IEnumerable<GroupLinesModel>)_dtgLine.ItemsSource).Where(w => w != selectedLine || w.ElementID != 0).ToList();
                        for (int i = 0; i < newForm.SelectedItems.Length; i++)
                        {
                            var newItem = newForm.SelectedItems[i];

                            if (!_currModel.GroupLinesModel
                                .Where(w => w.ElementID == newItem.ID)
                                .Any())
                            {
                                _currModel.GroupLinesModel.Add(new GroupLinesModel()
                                {
                                    ElementCode = newItem.ItemCode,
                                    ElementDescription = newItem.Description,
                                    ElementID = newItem.ID
                                });
                            }
                        };

                        // After this, grid and model share one list instance, so rows later added
                        // in the grid also appear in the model's list.
                        _dtgLine.ItemsSource = null;
                        _dtgLine.ItemsSource = _currModel.GroupLinesModel;
                        _currModel.DataChanged();
                        updateHeader();
                    }
                    else if (newForm.SelectedItem != null)
                    {
                        updateLineFromItem(selectedLine, newForm.SelectedItem);
                    }
                }
            }
        }

        void colUpdateRow(object sender, System.Windows.RoutedEventArgs e)
        {
            updateRow();
        }

        void updateRow()
        {
            try
            {
                var d = _dtgLine.SelectedItem as GroupLinesModel;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Shows the size of the model's list, which can differ from the grid's copy until a
        /// handler copies it back.
        /// </summary>
        void updateHeader()
        {
            _txtGroupLengh.Text = _currModel.GroupLinesModel.Count.ToString();
        }


        /// <summary>
        /// On commit, rejects a row that has no resolved item by cancelling the commit. A row whose
        /// item already appears in another row commits only if the duplicate warning is not
        /// answered No. The count is refreshed on every outcome except a cancelled commit.
        /// </summary>
        void dtgLine_RowEditEnding(object sender, System.Windows.Controls.DataGridRowEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
            {
                var item = e.Row.Item;
                var lines = item as GroupLinesModel;
                if (lines != null)
                {
                    if (lines.ElementID == 0 || lines.ElementCode.IsNullOrEmpties())
                    {
                        e.Cancel = true;
                        return;
                    }
                    // Counts rows with the same non-zero ElementID. For example, two rows with ID
                    // 12 give 2, which triggers the warning.
                    if (((IEnumerable<GroupLinesModel>)_dtgLine.ItemsSource).Count(c => c != null && c.ElementID != 0 && c.ElementID == lines.ElementID) > 1)
                    {
                        // NON È PERMESSO INSERIRE IL MEDESIMO ARTICOLO PIU DI UNA VOLTA, CONTINUARE?"
                        var pp1 = new PopUp(TypePopUp.Type_4, _Labels.ItemAlreadyInsert);
                        pp1.ShowEx();
                        // Only an explicit No cancels. A popup closed without an answer (null)
                        // lets the duplicate through.
                        if (pp1.DialogResult == false)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                    updateRow();
                }
            }

            updateHeader();
        }

        /// <summary>
        /// Returns true only when validation passes and the service accepts the group. A rejected
        /// save shows the server's message from the dictionary when MessageCode is set, and a
        /// generic error otherwise.
        /// </summary>
        bool save()
        {
            try
            {
                if (Validate())
                {
                    // The wait cursor brackets only the service call. The catch block restores the
                    // arrow if the call throws.
                    GlobalStaticMethods.MouseStateWait();
                    AddOrUpdateGroupsResponse result = _service.AddOrUpdateGroup(_currModel);
                    GlobalStaticMethods.MouseStateArrow();
                    if (result?.Result != true)
                    {

                        if (result.MessageCode != 0)
                        {
                            MessageDictonaryManager msDic = MessageDictonaryManager.Instance();
                            new PopUp(TypePopUp.Type_2, msDic.GetMessage(result.MessageCode, result.MessageParams)).ShowEx();
                        }
                        else
                        {
                            new PopUp(TypePopUp.Type_2, _Labels.AddOrUpdateError).ShowEx();
                        }
                        return false;
                    }

                    // The server's copy replaces the local model. The two text boxes are rebound
                    // and the grid is given a fresh copy of its lines, because their old bindings
                    // still point at the previous instance.
                    _currModel = result.GroupsModel;
                    CiD.AddBinding(_txtGroupCode, "GroupCode", TextBox.TextProperty, this._currModel, BindingMode.TwoWay, null, "", null);
                    CiD.AddBinding(_txtGroupName, "GroupName", TextBox.TextProperty, this._currModel, BindingMode.TwoWay, null, "", null);
                    _dtgLine.ItemsSource = _currModel.GroupLinesModel.ToList();
                    _currModel.DataChanged();

                    // The flags are cleared after DataChanged, so they end up false and closing
                    // does not ask to save again.
                    _currModel.IsChanged = false;
                    _currModel.GroupLinesModel.ToList().ForEach(f => f.IsChanged = false);
                    // The autosave is cleared only after a successful save.
                    ClearAutosave();
                }
                else
                {
                    new PopUp(TypePopUp.Type_1, _Labels.ErrorValidation).ShowEx();
                    return false;
                }
                new PopUp(TypePopUp.Type_0, _Labels.SaveDone).ShowEx();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                GlobalStaticMethods.MouseStateArrow();
                return false;
            }
        }

        void export_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            new PopUp(TypePopUp.Type_0, _Labels.NotImplementYet).ShowEx();
        }

        /// <summary>
        /// Asks for confirmation. A group never saved (ID 0) is closed without a service call; a
        /// saved one is deleted through the service first, and a failed delete keeps the page open.
        /// </summary>
        void delete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var pp1 = new PopUp(TypePopUp.Type_4, _Labels.ConfirmDeleteGroup, this);
            pp1.ShowEx();
            if (pp1.DialogResult != true)
            {
                return;
            }

            if (_currModel.ID != 0 && !_service.DeleteGroups(new[] { _currModel.ID }).Result)
            {
                new PopUp(TypePopUp.Type_2, _Labels.DeleteError).ShowEx();
                return;
            }
            this.Close();
        }

        /// <summary>
        /// The result is ignored here; save shows its own success or error popups.
        /// </summary>
        void save_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            save();
        }

        /// <summary>
        /// Prompts only when the model or any line is flagged as changed. Closing the prompt
        /// without an answer counts as yes, through GetValueOrDefault(true). A failed save keeps
        /// the page open, while answering No closes the page without saving.
        /// </summary>
        void _btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_currModel.IsChanged ||
                _currModel.GroupLinesModel.Any(w => w.IsChanged))
            {
                var pp1 = new PopUp(TypePopUp.Type_4, _Labels.SavingBeforeClose);
                pp1.ShowEx();
                if (pp1.DialogResult.GetValueOrDefault(true))
                {
                    if (!save())
                    {
                        return;
                    }
                }
            }
            this.Close();
        }

        /// <summary>
        /// The context menu of the item code column, with one entry that opens the same discovery
        /// search as F1.
        /// </summary>
        IEnumerable<MenuItem> builderContextMenuItemRef()
        {
            List<MenuItem> menuItems = new List<MenuItem>();

            var item6 = new MenuItem();
            item6.Header = _Labels.DiscoveryItems;
            item6.Click += (sender, e) =>
            {
                searchAndPopulateFromItem();
            };
            menuItems.Add(item6);

            return menuItems;
        }

        protected override void OnDispose()
        {
        }
        protected override void OnFinalize()
        {
        }


    }
}
