/*
 * Shows restaurant item categories as a tree under a single root node and lets the user search,
 * clear, add, edit, delete and drag categories between parents. A search fetches the main
 * categories and the full category set on a background task, then queues the node building onto
 * the UI dispatcher. Each node carries header buttons that are visible only while the node is
 * selected. Add and edit go through a modal wizard and a service save. A drag-and-drop moves a
 * category under another main category by rewriting its MainCategory and saving it, and the move
 * is undone in the tree if the save fails. IsLoading drives a spinner overlay through a binding.
 */
using Client.Modules._ItemsCategories.Wizard;
using Client.Services;
using Common;
using Common.BindingConverter;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using SolteRel.Utility;
using CynerenLabels;
using _Labels = CynerenLabels._Labels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;

namespace Client.Modules._RestaurantCategories
{
    /// <summary>
    /// RestaurantCategories
    /// </summary>
    public partial class RestaurantCategories : PageAncestralTreeView, INotifyPropertyChanged
    {
        /// <summary>
        /// Bound to the spinner overlay's Visibility, so it must be set through setLoading, which
        /// raises the change notification.
        /// </summary>
        public bool IsLoading { get; set; }
        /// <summary>
        /// Every restaurant category returned by the search; each one becomes a node directly under
        /// the root node.
        /// </summary>
        private ItemsCategoryModel[] _itemsCategoryModels;
        /// <summary>
        /// Main (non-sub) categories from the last search; they are passed to the wizard as the
        /// parent choices.
        /// </summary>
        private ItemsCategoryModel[] _mainItemsCategoryModels;
        private TreeView _treeView;
        #region GestioneClientManagerService
        /// <summary>
        /// May be null; it is only handed to the Service wrapper.
        /// </summary>
        private ClientManagerService? _clientManager;
        private Service _service;
        #endregion GestioneClientManagerService
        #region DDD
        /// <summary>
        /// Position of the last left mouse press in _treeView coordinates; it is the origin for the
        /// 10-pixel drag threshold.
        /// </summary>
        private Point _lastMouseDown;
        /// <summary>
        /// Node captured when a drag starts; Drop compares it with the drop node so that an item
        /// cannot be dropped on itself.
        /// </summary>
        private TreeViewItem? draggedItem;
        /// <summary>
        /// Set by treeView_Drop while DoDragDrop is still running, then read by treeView_MouseMove
        /// once DoDragDrop returns.
        /// </summary>
        private TreeViewItem? _target;
        #endregion DDD

        public RestaurantCategories(string namePage, ClientManagerService? clientManager) : base(_Labels.Labels.RestaurantCategories, _Labels.Labels.RestaurantCategories_Img, namePage)
        {
            InitializeComponent();
            _clientManager = clientManager;
            #region GestioneClientManagerService
            _service = new Service(_clientManager);
            #endregion GestioneClientManagerService
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }

        protected override void createButton(WrapPanel wrapPanel)
        {
            _btnSearch = CiD.AddButton(wrapPanel, _Labels.Labels.Search, _Labels.Labels.Search_Img);
            _btnSearch.Click += btnSearchClick;
            _btnSearch.IsDefault = true;
            _btnClear = CiD.AddButton(wrapPanel, _Labels.Labels.Clear, _Labels.Labels.Clear_Img);
            _btnClear.Click += btnClearClick;
            _btnExport = CiD.AddButton(wrapPanel, _Labels.Labels.Export, _Labels.Labels.Export_Img);
            _btnExport.Click += btnExportClick;
        }

        protected override void createTreeView(DockPanel mainObject)
        {
            // The tree and the spinner grid share one Grid cell, so the spinner draws over the
            // tree while it is visible.
            var gridTreeView = new Grid();
            mainObject.Children.Add(gridTreeView);
            _treeView = new TreeView();
            gridTreeView.Children.Add(_treeView);
            var panelGirata = new Grid();
            gridTreeView.Children.Add(panelGirata);

            var gif1 = new GifImage(ConfigurationSetup.Instance().DefaultLoadBitmap, true, 1);
            panelGirata.Children.Add(gif1);

            panelGirata.Visibility = Visibility.Collapsed;
            // The spinner follows IsLoading one way through the converter, replacing the Collapsed
            // value set just above whenever the property changes.
            VisualApplicationFramework.CiD.AddBinding(panelGirata, "IsLoading", Grid.VisibilityProperty, this, BindingMode.OneWay, new BindConvBoolToVisibility(false));
        }

        private void setLoading(bool load)
        {
            // Can run on the background search thread through buttonEnable; only the property and
            // its notification are touched here.
            IsLoading = load;
            FirePropertyChanged("IsLoading");
        }

        private void buttonDeleteRow_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is deleted unless the user confirms.
            if (!PopUp.ShowConfirmDelete(1))
            {
                return;
            }
            TreeViewItem? tvi = CiD.SearchParent<TreeViewItem>(sender as FrameworkElement);
            if (tvi != null)
            {
                // The node is removed from its parent only after the service reports a successful
                // delete; a failed delete, or a node with no category, shows an error instead.
                if (tvi.DataContext is ItemsCategoryModel cat && _service.DeleteIteCategory(cat))
                {
                    tvi.SearchParent<TreeViewItem>()?.Items.Remove(tvi);
                    return;
                }
                new PopUp(TypePopUp.Close, _Labels.Labels.DeleteError, this).ShowEx();
            }
        }

        private void buttonEditRow_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem? tvi = CiD.SearchParent<TreeViewItem>(sender as FrameworkElement);
            ItemsCategoryModel? sel = null;
            if (tvi != null && tvi.DataContext != null)
            {
                sel = tvi.DataContext as ItemsCategoryModel;
                // Reloads the category with its image before editing, because the model on the
                // node may not carry the image.
                sel = _service.GetItemCategory(new ItemsCategoriesFilter(CategoryType.Restaurant, id: sel!.ID) { WithImage = true }).FirstOrDefault();
                // Non-null only if the wizard was confirmed and the service save returned a model.
                sel = addOrUpdate(new Wizard_ItemsCategory(_service, sel, _Labels.Labels.WizardItemsCategory, _mainItemsCategoryModels), _Labels.Labels.Edit_Img.ToBitmap());
                if (sel != null)
                {
                    int index;
                    var tvp = tvi.SearchParent<TreeViewItem>();
                    // The old node is replaced by a rebuilt one at the same index so that its
                    // buttons and children reflect the saved model. Only subcategory nodes pass
                    // this index on; main category nodes are built with a null index.
                    index = tvp!.Items.IndexOf(tvi);
                    tvp!.Items.Remove(tvi);
                    costrTreeItem(tvp, sel, index);
                }
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem? tvi = CiD.SearchParent<TreeViewItem>(sender as FrameworkElement);
            ItemsCategoryModel? newCat = null;
            if (tvi != null)
            {
                // Clicking Add on a category node creates a subcategory of it, and the wizard is
                // offered only non-sub categories as possible parents.
                if (tvi.DataContext is ItemsCategoryModel cat)
                {
                    newCat = addOrUpdate(new Wizard_ItemsCategory(_service, new ItemsCategoryModel() { CategoryType = CategoryType.Restaurant, MainCategory = cat.ID }, _Labels.Labels.WizardItemsCategory, _mainItemsCategoryModels.Where(a => !a.IsSubCategory).ToArray()), _Labels.Labels.Edit_Img.ToBitmap());
                }
                else if (tvi.DataContext is not ItemsCategoryModel)
                {
                    // The root node has no category in its DataContext, so Add there creates a new
                    // top-level category.
                    newCat = addOrUpdate(new Wizard_ItemsCategory(_service, new ItemsCategoryModel() { CategoryType = CategoryType.Restaurant }, _Labels.Labels.WizardItemsCategory, _mainItemsCategoryModels), _Labels.Labels.Edit_Img.ToBitmap());
                }
            }
            if (newCat != null)
            {
                // The new node is attached under the node whose Add button was clicked.
                costrTreeItem(tvi, newCat);
            }
        }

        private void search()
        {
            // Disables the buttons and shows the spinner until the background work ends.
            buttonEnable(false);
            Task.Run(() =>
            {
              try
              {
                // Both service calls run off the UI thread; only the tree changes below are
                // marshalled back through the dispatcher.
                _mainItemsCategoryModels = _service.GetItemCategories(new ItemsCategoriesFilter(CategoryType.Restaurant, onlyMain: true));
                _itemsCategoryModels = _service.GetItemCategories(new ItemsCategoriesFilter(CategoryType.Restaurant) { All = true });

                TreeViewItem? main = null;
                // Queued before the per-category calls below, and the dispatcher runs
                // same-priority work in order, so the captured main is assigned before any
                // costrTreeItem call reads it.
                Dispatcher?.BeginInvoke(() =>
                {
                    _treeView.Items.Clear();
                    main = CiD.AddTreeViewItemStandard(_treeView, _Labels.Labels.MainCategory, _Labels.Labels.MainCategory_Img, TreeViewItemDictionary.Restaurant, ImageDictionary.Restaurant, LabelDictionary.Categories, 0, false);
                    Button btn = CiD.AddButton((main.Header as DockPanel)!, "", _Labels.Labels.Add_Img, ButtonDictionary.Restaurant);
                    btn.Click += Add_Click;
                    setButtonStart(btn);
                    main.Selected += ViewItem_Selected;
                    main.Unselected += ViewItem_Unselected;
                    main.IsExpanded = true;
                });
                // One dispatcher call per category lets the UI stay responsive between nodes while
                // the tree fills.
                foreach (var category in _itemsCategoryModels)
                {
                    Dispatcher?.BeginInvoke(() =>
                    {
                        costrTreeItem(main!, category);
                    });
                }
              }
              finally
              {
                // Runs even if a service call throws; its button re-enable is itself queued behind
                // the tree-building calls already queued.
                buttonEnable(true);
              }
            });
        }

        /// <summary>
        /// Builds one category node with its header buttons and its selection and drag handlers,
        /// and recurses into subcategories. Subcategories get Edit and Delete only, while main
        /// categories also get Add.
        /// </summary>
        private TreeViewItem costrTreeItem(TreeViewItem parent, ItemsCategoryModel category, int index = 0)
        {
            TreeViewItem tvi;
            Button btn;
            if (category.IsSubCategory)
            {
                tvi = CiD.AddTreeViewItemStandard(parent, category.Category ?? "", _Labels.Labels.SubCategory_Img, TreeViewItemDictionary.Restaurant, ImageDictionary.RestaurantUnsel, LabelDictionary.Categories, index, false);
                btn = CiD.AddButton((tvi.Header as DockPanel)!, "", _Labels.Labels.Edit_Img, ButtonDictionary.RestaurantSub, ImageDictionary.RestaurantUnsel);
                btn.Click += buttonEditRow_Click;
                setButtonStart(btn);
                btn = CiD.AddButton((tvi.Header as DockPanel)!, "", _Labels.Labels.Delete_Img, ButtonDictionary.RestaurantSub, ImageDictionary.RestaurantUnsel);
                btn.Click += buttonDeleteRow_Click;
                setButtonStart(btn);
            }
            else
            {
                tvi = CiD.AddTreeViewItemStandard(parent, category.Category ?? "", _Labels.Labels.Category_Img, TreeViewItemDictionary.Restaurant, ImageDictionary.RestaurantUnsel, LabelDictionary.Categories, null, true);
                btn = CiD.AddButton((tvi.Header as DockPanel)!, "", _Labels.Labels.Add_Img, ButtonDictionary.RestaurantSub, ImageDictionary.RestaurantUnsel);
                btn.Click += Add_Click;
                setButtonStart(btn);
                btn = CiD.AddButton((tvi.Header as DockPanel)!, "", _Labels.Labels.Edit_Img, ButtonDictionary.RestaurantSub, ImageDictionary.RestaurantUnsel);
                btn.Click += buttonEditRow_Click;
                setButtonStart(btn);
                btn = CiD.AddButton((tvi.Header as DockPanel)!, "", _Labels.Labels.Delete_Img, ButtonDictionary.RestaurantSub, ImageDictionary.RestaurantUnsel);
                btn.Click += buttonDeleteRow_Click;
                setButtonStart(btn);
                if (category.SubCategories != null && category.SubCategories.Length > 0)
                {
                    // Each child is inserted with the default index 0, so the descending sort
                    // leaves the children in ascending order. For example, the sorted names C, B,
                    // A are each inserted at the top and end up shown as A, B, C.
                    foreach (var day in category.SubCategories.OrderByDescending(o => o.Category))
                    {
                        costrTreeItem(tvi, day);
                    }
                }
            }
            tvi.IsExpanded = false;
            // Every button handler and the drag code read the category model back from this
            // DataContext.
            tvi.DataContext = category;
            tvi.Selected += ViewItem_Selected;
            tvi.Unselected += ViewItem_Unselected;
            // Registered with handledEventsToo set to true so that the press position is recorded
            // even when the TreeViewItem has already handled the mouse-down itself.
            tvi.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(TreeView_MouseDown), true);
            tvi.MouseMove += treeView_MouseMove;
            tvi.DragOver += treeView_DragOver;
            tvi.Drop += treeView_Drop;
            return tvi;
        }

        private void ViewItem_Unselected(object sender, RoutedEventArgs e)
        {
            if (sender is TreeViewItem t && t.Header is DockPanel p)
            {
                foreach (var child in p.Children)
                {
                    if (child is Button b)
                    {
                        b.Visibility = Visibility.Hidden;
                    }
                }
            }
            // Selected and Unselected bubble through the ancestor TreeViewItems, which carry the
            // same handlers; marking the event handled keeps a parent from toggling its own
            // buttons as well.
            e.Handled = true;
        }

        private void ViewItem_Selected(object sender, RoutedEventArgs e)
        {
            if (sender is TreeViewItem t && t.Header is DockPanel p)
            {
                foreach (var child in p.Children)
                {
                    if (child is Button b)
                    {
                        b.Visibility = Visibility.Visible;
                    }
                }
            }
            e.Handled = true;
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
        }

        private void setButtonStart(Button btn)
        {
            // Buttons dock to the right of the header DockPanel and stay hidden until their node
            // is selected.
            DockPanel.SetDock(btn, Dock.Right);
            btn.Visibility = Visibility.Hidden;
            btn.VerticalAlignment = VerticalAlignment.Center;
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            buttonEnable(false);
            // Only the visual tree is cleared; the cached category arrays keep their last values.
            _treeView.Items.Clear();
            buttonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            search();
        }

        private void buttonEnable(bool enable)
        {
            // Loading is the inverse of enabled: disabling the buttons shows the spinner.
            setLoading(!enable);
            // Marshalled to the UI thread because search calls this from a background task.
            base.Dispatcher!.BeginInvoke(new Action(() =>
            {
                _btnSearch!.IsEnabled = enable;
                _btnClear!.IsEnabled = enable;
                _btnExport!.IsEnabled = enable;
            }));
        }

        private ItemsCategoryModel? addOrUpdate(AncestralStepWizard? ancestralStepWizard, System.Drawing.Bitmap logo)
        {
            // Shows the wizard modally; a cancel, or a null dialog result, makes the method return
            // null.
            var page = new PageWizard(this, ancestralStepWizard!, _Labels.Labels.WizardItemsCategory, logo, UtilityModules.CanSave);
            if (page.ShowDialog()!.Value)
            {
                if (page.TryGetModel(out ItemsCategoryModel? cat))
                {
                    // The saved model returned by the service is what the caller receives; a null
                    // return counts as a failure and shows an error popup.
                    cat = _service.AddOrUpdateItemCategory(cat!, true);
                    if (cat == null)
                    {
                        new PopUp(TypePopUp.Close, _Labels.Labels.AddOrUpdateError, this).ShowEx();
                    }
                    else
                    {
                        return cat;
                    }
                }
                else
                {
                    new PopUp(TypePopUp.Close, _Labels.Labels.AddOrUpdateError, this!).ShowEx();
                }
            }
            return null;
        }

        #region DropDrag
        private void TreeView_MouseDown(object? sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                _lastMouseDown = e.GetPosition(_treeView);
        }

        private void treeView_MouseMove(object? sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point currentPosition = e.GetPosition(_treeView);

                    // A drag begins only once the pointer moves more than 10 pixels on either
                    // axis. For example, a press at (100,50) followed by a move to (105,62) starts
                    // a drag, because the Y difference of 12 exceeds 10.
                    if ((Math.Abs(currentPosition.X - _lastMouseDown.X) > 10.0) ||
                        (Math.Abs(currentPosition.Y - _lastMouseDown.Y) > 10.0))
                    {
                        draggedItem = (TreeViewItem?)_treeView.SelectedItem;
                        if (draggedItem != null)
                        {
                            // DoDragDrop blocks until the drop ends, and treeView_Drop sets
                            // _target during that time, so _target is ready when the call returns.
                            DragDropEffects finalDropEffect = DragDrop.DoDragDrop(_treeView, _treeView.SelectedValue, DragDropEffects.Move);
                            //Checking target is not null and item is dragging(moving)
                            if (finalDropEffect == DragDropEffects.Move && _target != null)
                            {
                                // The drag state is cleared only after a successful move.
                                if (CheckAndCopyItem(draggedItem, _target))
                                {
                                    _target = null;
                                    draggedItem = null;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void treeView_DragOver(object? sender, DragEventArgs e)
        {
            try
            {
                Point currentPosition = e.GetPosition(_treeView);

                // Uses the same 10-pixel threshold as MouseMove; below it, Effects is left as it
                // arrives.
                if ((Math.Abs(currentPosition.X - _lastMouseDown.X) > 10.0) ||
                    (Math.Abs(currentPosition.Y - _lastMouseDown.Y) > 10.0))
                {
                    if (CiD.SearchParent<TreeViewItem>(e.OriginalSource as FrameworkElement) != null)
                    {
                        e.Effects = DragDropEffects.Move;
                    }
                    else
                    {
                        e.Effects = DragDropEffects.None;
                    }
                }
                e.Handled = true;
            }
            catch (Exception)
            {

            }
        }

        private void treeView_Drop(object? sender, DragEventArgs e)
        {
            try
            {
                // Defaults to no effect, so an invalid target makes DoDragDrop return None and
                // MouseMove skips the move.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                // Verify that this is a valid drop and then store the drop target
                TreeViewItem? TargetItem = null;
                if (e.OriginalSource is FrameworkElement f)
                {
                    TargetItem = f.SearchParent<TreeViewItem>();
                }
                if (TargetItem != null && draggedItem != null)
                {
                    if (TargetItem != draggedItem)
                    {
                        _target = TargetItem;
                        e.Effects = DragDropEffects.Move;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reparents the dragged category under the target and saves it. The move is refused if
        /// either node has no category, if the target is itself a subcategory, or if the source has
        /// children.
        /// </summary>
        private bool CheckAndCopyItem(TreeViewItem _sourceItem, TreeViewItem _targetItem)
        {
            try
            {
                var parent = _sourceItem.SearchParent<TreeViewItem>();

                if (_targetItem.DataContext is not ItemsCategoryModel trg)
                {
                    return false;
                }
                if (_sourceItem.DataContext is not ItemsCategoryModel src)
                {
                    return false;
                }

                if (trg.IsSubCategory)
                {
                    new PopUp(TypePopUp.Alert, _Labels.Labels.TargetCategoryIsSubCategory, this).ShowEx();
                    return false;
                }
                // A category that has subcategories cannot itself become a subcategory.
                if (_sourceItem.Items.Count > 0)
                {
                    return false;
                }
                if (_sourceItem != null)
                {
                    // The node is moved in the tree before the save so that a failed save can put
                    // it back.
                    parent!.Items.Remove(_sourceItem);
                }
                _targetItem.Items.Add(_sourceItem);
                // This assignment is what reparents the category on save.
                src.MainCategory = trg.ID;
                if (_service.AddOrUpdateItemCategory(src!, false) == null)
                {
                    new PopUp(TypePopUp.Alert, _Labels.Labels.AddOrUpdateError, this).ShowEx();
                    if (_sourceItem != null)
                    {
                        // Rollback: the node is detached from the target and appended at the end
                        // of its old parent, not at its former position.
                        _targetItem.Items.Remove(_sourceItem);
                    }
                    parent!.Items.Add(_sourceItem);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // Any exception during the move is reported with the same error popup and counts
                // as a failed move.
                new PopUp(TypePopUp.Alert, _Labels.Labels.AddOrUpdateError, this).ShowEx();
                return false;
            }
        }
        #endregion DropDrag

        protected override void OnDispose()
        {
        }

        protected override void OnFinalize()
        {
        }
    }
}
