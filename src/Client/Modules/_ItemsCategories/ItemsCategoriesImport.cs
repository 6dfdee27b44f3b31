/*
 * Shows item categories as a tree under one fixed root node, lets the user add, edit, delete and
 * drag categories, and imports categories from semicolon-separated CSV files in a background
 * worker. search loads two category arrays off the UI thread and then rebuilds the tree through
 * the dispatcher with costrTreeItem, which gives every node its buttons, its DataContext model and
 * its drag handlers. onImport_Click either writes a header-only template or picks files and starts
 * the progress-bar worker; DoWork saves each row through the service and fills the shared error
 * and count fields, which RunWorkerCompleted reports before calling search again. A drag starts in
 * treeView_MouseMove once the pointer leaves a 10-unit box around the last left press,
 * treeView_Drop stores the target, and CheckAndCopyItem moves the node and saves the new
 * MainCategory.
 */
using Client.Modules._ItemsCategories.Wizard;
using Client.Services;
using Common.BindingConverter;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using SolteRel.Utility;
using _Labels = NerpLabels._Labels.Labels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Progress_Bar;
namespace Client.Modules._ItemsCategories
{
    public partial class ItemsCategories : PageAncestralTreeView, INotifyPropertyChanged
    {
        #region interface property

        /// <summary>
        /// Both base hooks are overridden with empty bodies, so this page releases nothing of its
        /// own when disposed or finalized.
        /// </summary>
        protected override void OnDispose()
        {

        }

        protected override void OnFinalize()
        {

        }

        /// <summary>
        /// Plain auto-property with no change notification of its own; the loading overlay's
        /// binding only updates because setLoading calls FirePropertyChanged after assigning it.
        /// </summary>
        public bool IsLoading { get; set; }

        #endregion

        #region Variables
        #region import
        /// <summary>
        /// Worker popup for the current import; DoWork reads its CancellationPending flag and
        /// reports progress and the current row through it.
        /// </summary>
        private PopUpProgressBar _progressBarRole;
        /// <summary>
        /// Every file chosen in the open dialog, joined with '|'; it is set before StartWorker and
        /// only read by DoWork.
        /// </summary>
        private string _importFilePath;
        /// <summary>
        /// Raw text of every rejected row. RunWorkerCompleted can write these rows to a file under
        /// the header.
        /// </summary>
        private List<string> _errorLine;
        /// <summary>
        /// Reset to zero at the start of each DoWork run; any value above zero makes
        /// RunWorkerCompleted show the warning and offer the error file instead of the success
        /// message.
        /// </summary>
        private int _errorCount;
        /// <summary>
        /// Counts rows the service saved with a non-zero ID; shown in the ImportDone message.
        /// </summary>
        private int _lineImported;
        private Button _btnImport;
        #endregion
        #region main
        /// <summary>
        /// Full category set fetched with All = true; search takes its entry with ID 0 and uses
        /// that entry's SubCategories as the top level of the tree.
        /// </summary>
        ItemsCategoryModel[] _itemsCategoryModels;
        /// <summary>
        /// Choices of main category handed to the wizard; Add_Click narrows this array to entries
        /// whose IsSubCategory is false when adding under an existing category.
        /// </summary>
        ItemsCategoryModel[] _mainItemsCategoryModels;
        TreeView _treeView;
        private CR_ClientManagerService.ClientManagerService _clientManager;
        Services.Service _service;
        /// <summary>
        /// Position of the last left press, relative to _treeView; MouseMove and DragOver measure
        /// the pointer against it with a 10-unit threshold on each axis.
        /// </summary>
        private Point _lastMouseDown;
        /// <summary>
        /// Node being dragged and node it was dropped on: draggedItem comes from the tree selection
        /// in MouseMove, _target from Drop, and both are cleared only after CheckAndCopyItem
        /// succeeds.
        /// </summary>
        private TreeViewItem draggedItem;
        private TreeViewItem _target;
        #endregion
        #endregion

        #region import
        /// <summary>
        /// A true DialogResult on the first popup means "create a template": the header is saved
        /// and the method returns without importing. Any other answer goes on to the file picker,
        /// and cancelling that picker also ends the method. Exceptions thrown while showing the
        /// dialogs or starting the worker are logged without a message to the user.
        /// </summary>
        private void onImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PopUp popup = new PopUp(TypePopUp.okQ, _Labels.CreateTemplate);
                popup.ShowEx();
                if (popup.DialogResult == true)
                {
                    using (var saveFileDialog1 = new System.Windows.Forms.SaveFileDialog())
                    {
                        saveFileDialog1.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
                        saveFileDialog1.RestoreDirectory = false;
                        saveFileDialog1.FileName = "TemplateCategories";
                        if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            string header = getHeader();
                            // The template holds only the header line from getHeader, so the first
                            // line DoWork skips is this header.
                            File.WriteAllText(saveFileDialog1.FileName, header);
                        }
                    }
                    return;
                }

                using (var openFileDialog1 = new System.Windows.Forms.OpenFileDialog())
                {
                    openFileDialog1.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
                    openFileDialog1.FilterIndex = 1;
                    openFileDialog1.RestoreDirectory = false;
                    // Several files can be picked at once; they are joined into one string below
                    // and handled as a single run.
                    openFileDialog1.Multiselect = true;
                    if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        _importFilePath = string.Join("|", openFileDialog1.FileNames);
                    }
                    else { return; }
                }
                // The handlers are attached before StartWorker so neither event can fire
                // unobserved; StartWorker gets null because DoWork reads the paths from
                // _importFilePath instead of an argument.
                _progressBarRole = new PopUpProgressBar(
                                               _Labels.Import,
                                                 _Labels.Import_Img.ToBitmap()!,
                                                   true,
                                                   true,
                                                   false,
                                                   "");
                _progressBarRole.DoWork += _progressBarRole_DoWork;
                _progressBarRole.RunWorkerCompleted += _progressBarRole_RunWorkerCompleted;
                _progressBarRole.StartWorker(null);

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Lists the five columns in the order DoWork maps them, each followed by ';'. The "[0,1]"
        /// hint comes after the IsSubCategory separator, so splitting this header on ';' gives six
        /// pieces: ImportAlias, Category, ImportAliasMainCat, IsSubCategory, "[0,1]Description" and
        /// an empty last piece.
        /// </summary>
        private string getHeader()
        {
            string header = "";
            header += "ImportAlias;";
            header += "Category;";
            header += "ImportAliasMainCat;";
            header += "IsSubCategory;[0,1]";
            header += "Description;";
            return header;
        }

        /// <summary>
        /// All popups and dialogs run inside Dispatcher.Invoke because this handler can be raised
        /// off the UI thread. The branches are exclusive, in this order: a worker exception, then
        /// rejected rows, then the success count. search runs after the Invoke in every case, so
        /// the tree is reloaded even after a failed or partial import.
        /// </summary>
        private void _progressBarRole_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            this.Dispatcher?.Invoke(() =>
            {
                if (e.Error != null)
                {
                    Logger.Error(e.Error);
                    PopUp errorPopup = new PopUp(TypePopUp.adviceError, _Labels.AddOrUpdateError, this);
                    errorPopup.ShowEx();
                }
                else if (_errorCount > 0)
                {
                    // The warning shows how many rows were rejected before the user is offered a
                    // place to save them.
                    PopUp popup = new PopUp(TypePopUp.Warning, string.Format(_Labels.ErrorImportInLine, _errorCount));
                    popup.ShowEx();
                    using (var saveFileDialog1 = new System.Windows.Forms.SaveFileDialog())
                    {
                        saveFileDialog1.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
                        saveFileDialog1.RestoreDirectory = false;
                        saveFileDialog1.FileName = "ErrorList";
                        if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            string header= getHeader();
                            // The header goes in at position 0 so the saved error file has the
                            // same layout as the template; DoWork skips that first line, so the
                            // file can be corrected and imported again.
                            _errorLine.Insert(0, header);
                            File.WriteAllLines(saveFileDialog1.FileName, _errorLine);
                        }
                    }
                }
                else
                {
                    // Reached only when no exception reached the worker and no row was rejected;
                    // it reports the number of saved rows.
                    PopUp popup = new PopUp(TypePopUp.Information, string.Format(_Labels.ImportDone, _lineImported.ToString()));
                    popup.ShowEx();
                }
            });

            search();
        }
        /// <summary>
        /// Runs on the worker thread and handles every line of the combined input in order, one
        /// service call per data row. A row counts as rejected when it is short but not blank, when
        /// the service returns null or an ID of 0, or when the call throws; the loop never stops
        /// early.
        /// </summary>
        private void _progressBarRole_DoWork(object? sender, DoWorkEventArgs e)
        {
            // _importFilePath holds the selected file paths joined with '|'; only the first file's
            // header is kept, for the skip below.
            string[] lines = FileHelper.ReadImportFiles(_importFilePath);
            // Starting at -1 makes the first increment give 0, the header line; data rows then
            // show as 1, 2, 3 and so on in CurrentOperation.
            int rigaCorrente = -1;
            // Each line adds an equal share of 100 to the bar; 200 lines give 0.5 per line. With
            // no lines the step is set to 100, so no share is computed from a zero length.
            double inc = lines.Length == 0 ? 100 : 100.0 / lines.Length;
            // The error list and both counters are rebuilt for each run, so results from an
            // earlier import are not carried over.
            _errorLine = new List<string>();
            _errorCount = 0;
            _lineImported = 0;
            foreach (string line in lines)
            {
                rigaCorrente++;
                if (rigaCorrente == 0)
                    continue //titoli

               ;
                // The row is split on ';' with no quoting, so a semicolon inside a field moves
                // every later column over. A blank line is skipped, and a row with fewer than five
                // fields is counted as an error.
                var values = line.Split(';');
                if (values.Length < 5)
                {
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        _errorLine.Add(line);
                        _errorCount++;
                    }
                    // Short rows still advance the bar, so the bar reaches its full amount after
                    // the last line.
                    _progressBarRole.Inc(inc);
                    continue;
                }

                // Columns 0 to 4 map in getHeader order, and any columns after the fifth are
                // ignored. IsSubCategory is true only when column 3 parses as the number 1, so
                // "0", "", "yes" and "true" all give false. Both the created and updated stamps
                // get the current user and the same moment.
                ItemsCategoryModel itemCategory = new ItemsCategoryModel()
                {
                    ImportAlias = values[0],
                    Category = values[1],
                    ImportAliasMainCat = values[2],
                    IsSubCategory = values[3].ToString().ToIntOrNull() == 1,
                    Description = values[4],
                    CreatedBy = GlobalProperty.Instance().User,
                    CreationDate = DateTime.Now,
                    UpdateBy = GlobalProperty.Instance().User,
                    UpdateDate = DateTime.Now,

                    _IsImport = true
                };


                // Once cancellation is pending, later rows are neither saved nor counted, but the
                // loop still runs through every remaining line, advancing the bar and setting
                // e.Cancel each time.
                if (!_progressBarRole.CancellationPending)
                {
                    try
                    {
                        // The same service call as the wizard path in addOrUpdate, but with false
                        // as the second argument.
                        itemCategory = _service.AddOrUpdateItemCategory(itemCategory, false);

                        // A returned model whose ID is 0 counts as not saved, in the same way as a
                        // null result.
                        if (itemCategory == null || itemCategory.ID == 0)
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
                        // One failing row is logged and counted, and the import goes on with the
                        // next line.
                        Logger.Error(ex);
                        _errorLine.Add(line);
                        _errorCount++;
                    }
                }
                else
                {
                    e.Cancel = true;
                }

                _progressBarRole.Inc(inc);
                // CurrentOperation shows the line index, header included.
                _progressBarRole.CurrentOperation = string.Format(_Labels.CurrentOperation, rigaCorrente.ToString());

            }


        }

        #endregion


        /// <summary>
        /// The service wrapper is built once from the client manager, and every tree, wizard and
        /// import call in this page goes through it.
        /// </summary>
        public ItemsCategories(string namePage, ClientManagerService clientManager) : base(
            _Labels.ItemsCategories,
            _Labels.ItemsCategories_Img,namePage)
        {
            InitializeComponent();
            _clientManager = clientManager;
            _service = new Services.Service(_clientManager);
        }

        #region interface

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }

        /// <summary>
        /// Search is the default button, so Enter starts it. The import button is not part of
        /// buttonEnable, so it stays usable while a search is running.
        /// </summary>
        protected override void createButton(WrapPanel wrapPanel)
        {
            _btnSearch = wrapPanel.AddButton(_Labels.Search, _Labels.Search_Img);
            _btnSearch.Click += btnSearchClick;
            _btnSearch.IsDefault = true;

            _btnClear = wrapPanel.AddButton(_Labels.Clear, _Labels.Clear_Img);
            _btnClear.Click += btnClearClick;

            _btnExport = wrapPanel.AddButton(_Labels.Export, _Labels.Export_Img);
            _btnExport.Click += btnExportClick;

            _btnImport = wrapPanel.AddButton(_Labels.Import, _Labels.Import_Img);
            _btnImport.Click += onImport_Click;
        }

        /// <summary>
        /// The tree and the loading overlay share one Grid cell, with the overlay drawn on top. The
        /// overlay starts hidden, and its Visibility then follows IsLoading through a one-way
        /// binding with a bool-to-visibility converter.
        /// </summary>
        protected override void createTreeView(DockPanel mainObject)
        {
            Grid grid = new Grid();
            mainObject.Children.Add(grid);
            _treeView = new TreeView();
            grid.Children.Add(_treeView);


            Grid LayoutLoding = new Grid();
            grid.Children.Add(LayoutLoding);
            var loadImage = new GifImage(ConfigurationSetup.Instance().DefaultLoadBitmap);
            LayoutLoding.Children.Add(loadImage);
            LayoutLoding.Visibility = Visibility.Hidden;
            LayoutLoding.AddBinding("IsLoading", UIElement.VisibilityProperty, this, BindingMode.OneWay, new BindConvBoolToVisibility());

        }

        /// <summary>
        /// Called from both the UI thread and the search task; it assigns the property directly and
        /// relies on the binding to carry the change to the overlay.
        /// </summary>
        private void setLoading(bool load)
        {
            IsLoading = load;
            FirePropertyChanged("IsLoading");
        }

        /// <summary>
        /// Nothing happens unless the user confirms. The enclosing TreeViewItem of the clicked
        /// button supplies the model, and the node is removed only when the service returns true. A
        /// delete that fails, or a node whose DataContext is not a category, shows DeleteError. A
        /// button with no enclosing node does nothing.
        /// </summary>
        private void buttonDeleteRow_Click(object sender, RoutedEventArgs e)
        {
            if (!VisualApplicationFramework.PopUp.ShowConfirmDelete())
                return;
            TreeViewItem tvi;
            ItemsCategoryModel item;
            tvi = (sender as FrameworkElement)!.SearchParent<TreeViewItem>();
            if (tvi != null)
            {
                item = tvi.DataContext as ItemsCategoryModel;
                if (item != null)
                {
                    var itemDeleted = _service.DeleteIteCategory(item);
                    if (itemDeleted == true)
                    {
                        // The nearest enclosing TreeViewItem is the node's tree parent; for a
                        // top-level category this is the root node built in search.
                        tvi.SearchParent<TreeViewItem?>()!.Items.Remove(tvi);
                        return;
                    }
                }
                PopUp popup = new PopUp(TypePopUp.adviceError, _Labels.DeleteError, this);
                popup.ShowEx();

            }

        }
        /// <summary>
        /// The category is fetched again by ID with WithImage so the wizard starts from full data,
        /// not from the tree's copy. After a successful save the old node is replaced by a new one
        /// built from the returned model, which also rebuilds its buttons and subtree. If the
        /// wizard is cancelled or the save fails, the node is left as it was.
        /// </summary>
        private void buttonEditRow_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem? tvi;
            ItemsCategoryModel? item = null;
            tvi = (sender as FrameworkElement)!.SearchParent<TreeViewItem>();
            if (tvi != null && tvi.DataContext != null)
            {
                item = tvi.DataContext as ItemsCategoryModel;
                item = _service.GetItemCategory(new ItemsCategoriesFilter()
                { ID = item!.ID, WithImage = true }).FirstOrDefault();

                item = addOrUpdate(new Wizard_ItemsCategory(_service, item, _Labels.WizardItemsCategory, _mainItemsCategoryModels), _Labels.Edit_Img.ToBitmap()!);
                if (item != null)
                {


                    int index = 0;
                    var parent = tvi.SearchParent<TreeViewItem?>();
                    // Keeping the index puts the rebuilt node back where the old one stood among
                    // its siblings.
                    index = parent!.Items.IndexOf(tvi);
                    parent!.Items.Remove(tvi);


                    costrTreeItem(parent, item, index);
                }
            }

        }
        /// <summary>
        /// From a category node, the new model gets that node's ID as MainCategory and the wizard
        /// offers only entries that are not subcategories. From the root node, whose DataContext is
        /// not a category model, the wizard starts empty and offers the full list. A saved category
        /// is added as a child of the node that was clicked.
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e)
        {


            TreeViewItem? tvi;
            ItemsCategoryModel? item = null;
            tvi = (sender as FrameworkElement)!.SearchParent<TreeViewItem>();
            if (tvi != null)
            {
                if (tvi.DataContext is ItemsCategoryModel)
                {
                    item = addOrUpdate(new Wizard_ItemsCategory(
                        _service,
                        new ItemsCategoryModel() { MainCategory = (tvi.DataContext as ItemsCategoryModel)!.ID },
                        _Labels.WizardItemsCategory,
                        _mainItemsCategoryModels.Where(a=>a.IsSubCategory==false).ToArray()), _Labels.Edit_Img.ToBitmap()!);
                }
                else if (!(tvi.DataContext is ItemsCategoryModel))
                {
                    item = addOrUpdate(new Wizard_ItemsCategory(_service, new ItemsCategoryModel(), _Labels.WizardItemsCategory, _mainItemsCategoryModels), _Labels.Edit_Img.ToBitmap()!);
                }
            }
            if (item != null)
            {
                costrTreeItem(tvi!, item);
            }
        }
        /// <summary>
        /// Disables the buttons and shows the overlay, then runs both service queries on a pool
        /// thread. Tree changes are queued with BeginInvoke: first clearing the tree and building
        /// the root, then one callback per top-level category, and the dispatcher runs them in that
        /// order. Top-level categories are ordered by name, descending, before they are queued.
        /// </summary>
        private void search()
        {
            buttonEnable(false);


            Task.Run(() =>
            {
                _mainItemsCategoryModels = _service.GetItemCategories(new ItemsCategoriesFilter(
                    Common.Enum.CategoryType.ItemCategory,
                    false,
                    true));
                _itemsCategoryModels = _service.GetItemCategories(new ItemsCategoriesFilter()
                {
                    All = true,

                });

                // main is shared by the queued callbacks: the first one assigns the root node, and
                // every later callback reads it only after that assignment, because the dispatcher
                // runs them in queue order.
                TreeViewItem main = null!;
                this.Dispatcher?.BeginInvoke((Action)(() =>
                {
                    _treeView.Items.Clear();
                    main = _treeView.AddTreeViewItemStandard(
                    _Labels.MainCategory,
                     _Labels.MainCategory_Img,
                    TreeViewItemDictionary.Standard,
                    ImageDictionary.Text,
                    LabelDictionary.ItemCategory,
                    0);

                    var btnAdd = (main.Header as DockPanel)!.AddButton("", _Labels.Add_Img, ButtonDictionary.TreeTitle);
                    btnAdd.Click += Add_Click;
                    setButtonStart(btnAdd);

                    main.Selected += ViewItem_Selected;
                    main.Unselected += ViewItem_Unselected;
                    main.IsExpanded = true;
                }));


                // The ID 0 entry is a container whose SubCategories are the top-level categories;
                // without it the tree holds only the root node.
                var IdModel = _itemsCategoryModels?.FirstOrDefault(t => t.ID == 0);
                if (IdModel != null)
                {
                    foreach (var category in IdModel.SubCategories.OrderByDescending(o => o.Category).ToArray())
                    {
                        this.Dispatcher?.BeginInvoke((Action)(() =>
                        {
                           
                            costrTreeItem(main, category);
                        }));
                    }
                }
                // Called from the pool thread; buttonEnable marshals the button changes itself, so
                // the buttons come back only after the queued tree callbacks have run.
                buttonEnable(true);
            }
            );
        }
        /// <summary>
        /// A subcategory node gets edit and delete buttons and is placed at the given index. A main
        /// category node gets add, edit and delete buttons, is added with a null index, and builds
        /// its SubCategories recursively beneath it. Every node starts collapsed, carries its model
        /// as DataContext, which the button and drop handlers read, and gets the selection and drag
        /// handlers.
        /// </summary>
        private TreeViewItem costrTreeItem(TreeViewItem parent, ItemsCategoryModel category, int index = 0)
        {

            TreeViewItem titem;
            Button button;
            if (category.IsSubCategory)
            {
                titem = parent!.AddTreeViewItemStandard(category.Category ?? "", _Labels.SubCategory_Img, TreeViewItemDictionary.Standard, ImageDictionary.Subimages, LabelDictionary.ItemCategory, index, false);
                button = (titem.Header as DockPanel)!.AddButton("", _Labels.Edit_Img, ButtonDictionary.TreeItem, ImageDictionary.Subimages);
                button.Click += buttonEditRow_Click;
                setButtonStart(button);
                button = (titem.Header as DockPanel)!.AddButton("", _Labels.Delete_Img, ButtonDictionary.TreeItem, ImageDictionary.Subimages);
                button.Click += buttonDeleteRow_Click;
                setButtonStart(button);
            }
            else
            {
                titem = parent!.AddTreeViewItemStandard(category.Category ?? "", _Labels.Category_Img,TreeViewItemDictionary.Standard, ImageDictionary.Subimages, LabelDictionary.ItemCategory, null, true);

                var btnadd = (titem.Header as DockPanel)!.AddButton("", _Labels.Add_Img, ButtonDictionary.TreeItem, ImageDictionary.Subimages);
                btnadd.Click += Add_Click;
                setButtonStart(btnadd);
                button = (titem.Header as DockPanel)!.AddButton("", _Labels.Edit_Img, ButtonDictionary.TreeItem, ImageDictionary.Subimages);
                button.Click += buttonEditRow_Click;
                setButtonStart(button);
                button = (titem.Header as DockPanel)!.AddButton("", _Labels.Delete_Img, ButtonDictionary.TreeItem, ImageDictionary.Subimages);
                button.Click += buttonDeleteRow_Click;
                setButtonStart(button);

                if (category.SubCategories != null && category.SubCategories.Length != 0)
                {
                    foreach (var subCategory in category.SubCategories.OrderByDescending(o => o.Category))
                    {
                        // Recursion follows the nesting of SubCategories, and children are placed
                        // without an explicit index.
                        costrTreeItem(titem, subCategory);
                    }
                }
            }


            titem.IsExpanded = false;
            titem.DataContext = category;
            titem.Selected += ViewItem_Selected;
            titem.Unselected += ViewItem_Unselected;
            // AddHandler with handledEventsToo set to true records the press even when another
            // handler has already marked MouseDown as handled.
            titem.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(TreeView_MouseDown), true);
            titem.MouseMove += treeView_MouseMove;
            titem.DragOver += treeView_DragOver;
            titem.Drop += treeView_Drop;

            return titem;
        }

        /// <summary>
        /// Hides every button in the node's header; e.Handled stops the event from bubbling to
        /// ancestor nodes, whose own handlers would otherwise hide their buttons too.
        /// </summary>
        private void ViewItem_Unselected(object? sender, RoutedEventArgs e)
        {
            var item = sender as TreeViewItem;
            if (item != null)
            {
                DockPanel? dock = item.Header as DockPanel;
                if (dock != null)
                {
                    foreach (var treeb in dock.Children)
                    {
                        Button? bBtn = treeb as Button;
                        if (bBtn != null)
                        {
                            bBtn.Visibility = Visibility.Hidden;
                        }
                    }
                }

            }
            e.Handled = true;
        }
        /// <summary>
        /// Shows the header buttons of the selected node only; setButtonStart hides them when they
        /// are created, and marking the event handled keeps ancestor nodes from showing theirs.
        /// </summary>
        private void ViewItem_Selected(object sender, RoutedEventArgs e)
        {
            var item = sender as TreeViewItem;
            if (item != null)
            {
                DockPanel? dock = item.Header as DockPanel;
                if (dock != null)
                {
                    foreach (var treeb in dock.Children)
                    {
                        Button? bBtn = treeb as Button;
                        if (bBtn != null)
                        {
                            bBtn.Visibility = Visibility.Visible;
                        }
                    }
                }

            }
            e.Handled = true;
        }

        private void btnExportClick(object? sender, RoutedEventArgs e)
        {
            var items = _itemsCategoryModels.ToList();
            var headers = new List<string>();
        }

        /// <summary>
        /// Every header button is docked right and starts hidden; the Selected and Unselected
        /// handlers toggle it from then on.
        /// </summary>
        private void setButtonStart(Button btn)
        {
            DockPanel.SetDock(btn, Dock.Right);
            btn.Visibility = Visibility.Hidden;
            btn.VerticalAlignment = VerticalAlignment.Center;
        }

        /// <summary>
        /// Only the displayed nodes are removed; both cached category arrays keep their data until
        /// the next search.
        /// </summary>
        private void btnClearClick(object? sender, RoutedEventArgs e)
        {
            buttonEnable(false);
            _treeView.Items.Clear();
            buttonEnable(true);
        }

        private void btnSearchClick(object? sender, RoutedEventArgs e)
        {
            search();
        }

        /// <summary>
        /// IsLoading is set on the calling thread, but the button changes go through BeginInvoke
        /// because search calls this from a pool thread.
        /// </summary>
        private void buttonEnable(bool enable)
        {
            setLoading(!enable);
            this.Dispatcher.BeginInvoke((Action)(() =>
            {

                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }));

        }
        /// <summary>
        /// Shows the wizard modally and, on OK, extracts the model and saves it with true as the
        /// second argument. It returns the saved model. It returns null when the wizard is
        /// cancelled, when no model can be read from it, or when the save returns null; the last
        /// two cases also show AddOrUpdateError.
        /// </summary>
        private ItemsCategoryModel? addOrUpdate(AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap? logo)
        {
            PageWizard pageWizard = new PageWizard(this, ancestralStepWizard, _Labels.WizardItemsCategory, logo,
                UtilityModules.CanSave);
            if (pageWizard.ShowDialog()!.Value)
            {
                if (pageWizard.TryGetModel(out ItemsCategoryModel item))
                {
                    item = _service.AddOrUpdateItemCategory(item, true);
                    if (item == null)
                    {
                        PopUp popup = new PopUp(TypePopUp.adviceError, _Labels.AddOrUpdateError, this);
                        popup.ShowEx();
                    }
                    else
                    {
                        return item;
                    }
                }
                else
                {
                    PopUp popup = new PopUp(TypePopUp.adviceError, _Labels.AddOrUpdateError, this);
                    popup.ShowEx();
                }
            }
            return null;
        }



        private void TreeView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                _lastMouseDown = e.GetPosition(_treeView);
        }
        /// <summary>
        /// A drag starts only while the left button is held and the pointer has moved more than 10
        /// units on either axis from the last press. The tree's selected node is what gets dragged.
        /// DoDragDrop blocks while DragOver and Drop run, and its result, together with the _target
        /// set by Drop, decides whether the node is moved.
        /// </summary>
        private void treeView_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point currentPosition = e.GetPosition(_treeView);

                    if ((Math.Abs(currentPosition.X - _lastMouseDown.X) > 10.0) ||
                        (Math.Abs(currentPosition.Y - _lastMouseDown.Y) > 10.0))
                    {
                        draggedItem = (TreeViewItem)_treeView.SelectedItem;
                        if (draggedItem != null)
                        {
                            DragDropEffects finalDropEffect = DragDrop.DoDragDrop(_treeView, _treeView.SelectedValue, DragDropEffects.Move);
                            //Checking target is not null and item is 
                            //dragging(moving)
                            if ((finalDropEffect == DragDropEffects.Move) && (_target != null))
                            {
                                // A Move drop was accepted

                                if (CheckAndCopyItem(draggedItem, _target))
                                {
                                    // Both fields are cleared only when the move has been saved.
                                    _target = null;
                                    draggedItem = null;
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Past the threshold, a move is offered only while the pointer is over some TreeViewItem.
        /// Inside the threshold, Effects is left as it was.
        /// </summary>
        private void treeView_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                Point currentPosition = e.GetPosition(_treeView);

                if ((Math.Abs(currentPosition.X - _lastMouseDown.X) > 10.0) ||
                    (Math.Abs(currentPosition.Y - _lastMouseDown.Y) > 10.0))
                {
                    TreeViewItem item = (e.OriginalSource as FrameworkElement).SearchParent<TreeViewItem>();
                    if (item != null)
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
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Effects is reset to None first, so DoDragDrop returns Move only when the drop lands on a
        /// node other than the dragged one; a drop on the dragged node itself, or outside any node,
        /// moves nothing.
        /// </summary>
        private void treeView_Drop(object sender, DragEventArgs e)
        {
            try
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;

                // Verify that this is a valid drop and then store the drop target
                TreeViewItem item = (e.OriginalSource as FrameworkElement).SearchParent<TreeViewItem>();
                if (item != null)
                {
                    if (draggedItem != null)
                    {
                        if (item != draggedItem)
                        {
                            _target = item;
                            e.Effects = DragDropEffects.Move;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Returns false when the target's DataContext is not a category model, when the target is
        /// a subcategory (with a warning), or when the source node has children. Otherwise the node
        /// is moved in the tree first, its model's MainCategory is set to the target's ID, and the
        /// model is saved. If the save returns null, the node goes back under its old parent and a
        /// warning is shown. An exception also shows a warning and returns false.
        /// </summary>
        private bool CheckAndCopyItem(TreeViewItem _sourceItem, TreeViewItem _targetItem)
        {
            try
            {
                TreeViewItem parentsourceItem = _sourceItem.SearchParent<TreeViewItem>();
                ItemsCategoryModel? _parentItem = _targetItem.DataContext as ItemsCategoryModel;
                if (_parentItem != null)
                {
                    if (_sourceItem.DataContext is ItemsCategoryModel _itemsSource)
                    {
                        if (_parentItem.IsSubCategory == true)
                        {
                            PopUp popup = new PopUp(TypePopUp.Warning, _Labels.TargetCategoryIsSubCategory, this);
                            popup.ShowEx();
                            return false;
                        }
                        // A category that has subcategories cannot itself become a subcategory.
                        if (_sourceItem.Items.Count > 0)
                        {
                            return false;
                        }

                        if (_sourceItem != null)
                        {
                            // parentsourceItem is the nearest enclosing TreeViewItem of the
                            // dragged node, the parent it is taken from here.
                            parentsourceItem.Items.Remove(_sourceItem);
                        }

                        _targetItem.Items.Add(_sourceItem);
                        // The new parent is stored only through MainCategory, and the same save
                        // call as the import rows persists it.
                        _itemsSource.MainCategory = _parentItem.ID;
                        var newItem =_service.AddOrUpdateItemCategory(
                               _itemsSource,
                                 false);
                        if (newItem == null)
                        {
                            PopUp popup = new PopUp(TypePopUp.Warning, _Labels.AddOrUpdateError, this);
                            popup.ShowEx();
                            if (_sourceItem != null)
                            {
                                _targetItem.Items.Remove(_sourceItem);
                            }
                            // Items.Add puts the node at the end of its old parent's children, not
                            // back at its former position.
                            parentsourceItem.Items.Add(_sourceItem);
                            return false;
                        }

                        return true;


                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                PopUp popup = new PopUp(TypePopUp.Warning, _Labels.AddOrUpdateError, this);
                popup.ShowEx();
                return false;
            }
        }
        #endregion

    }
}
