/*
 * Loads every accounting account through the service and shows them as a tree under one root item.
 * Each item gets inline add, edit and delete buttons, which are visible only while that item is
 * selected. search fetches a flat array into _accAccounts, then builds the tree from a background
 * task that runs every UI step on the dispatcher. costrTreeItem builds one item and recurses into
 * its sub-accounts. Add and edit go through addOrUpdate, which runs a wizard dialog and saves
 * through the service; the affected tree items are then rebuilt locally instead of running a new
 * search.
 */
using Client.Services;
using Common.Model;
using Common.Model.Filter;
using Common.Helper.Extention;
using SolteRel.Utility;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using CM = CR_ClientManagerService;

namespace Client.Modules._AccountingAccounts
{
    public partial class AccountingAccounts : PageAncestralTreeView
    {  
        /// <summary>
        /// Flat result of the last search: top-level accounts have MainAccountID 0. Add and edit
        /// filter it to non-sub accounts to give the wizard its list of possible main accounts. It
        /// is set only by search, so the wizard list reflects the last search.
        /// </summary>
        private AccountingAccountsModel[] _accAccounts;
        private TreeView _treeView = null;
        Service _service = null;


        #region Public Methods 
        /// <summary>
        /// Passes the page title and image labels to the base page and wraps the client manager
        /// service in the local Service used for all reads and saves.
        /// </summary>
        public AccountingAccounts(string pageName, CM.ClientManagerService service) : base(NerpLabels._Labels.Labels.AccountingAccounts, NerpLabels._Labels.Labels.AccountingAccounts_Img, pageName)
        {
            InitializeComponent();
            _service = new Service(service);
        }

        #endregion

        #region "Private Methods"
       
        /// <summary>
        /// Adds the Search, Clear and Close navigation buttons to the supplied panel and wires
        /// their handlers. Search is the default button, so pressing Enter triggers a search.
        /// </summary>
        protected override void createButton(System.Windows.Controls.WrapPanel wrapPanel)
        {
          
            _btnSearch = wrapPanel.AddButton(NerpLabels._Labels.Labels.Search, NerpLabels._Labels.Labels.Search_Img, VisualApplicationFramework.ButtonDictionary.ButtonNavigationbBorder, VisualApplicationFramework.ImageDictionary.ImageBackground, VisualApplicationFramework.LabelDictionary.LabelNavigationButton);
            _btnSearch.Click += btnSearchClick;         
            _btnSearch.IsDefault = true;
            
            _btnClear = wrapPanel.AddButton(NerpLabels._Labels.Labels.Clear, NerpLabels._Labels.Labels.Clear_Img, VisualApplicationFramework.ButtonDictionary.ButtonNavigationbBorder, VisualApplicationFramework.ImageDictionary.ImageBackground, VisualApplicationFramework.LabelDictionary.LabelNavigationButton);
            _btnClear.Click += btnClearClick;

            _btnClose = wrapPanel.AddButton(NerpLabels._Labels.Labels.Close, NerpLabels._Labels.Labels.Close_Img, VisualApplicationFramework.ButtonDictionary.ButtonNavigationbBorder, VisualApplicationFramework.ImageDictionary.ImageBackground, VisualApplicationFramework.LabelDictionary.LabelNavigationButton);
            _btnClose.Click += btnCloseClick;
        }
        
        /// <summary>
        /// The tree view is added as the last child with LastChildFill on, so it takes all the
        /// space left in the dock panel.
        /// </summary>
        protected override void createTreeView(DockPanel mainObject)
        {
            _treeView = new TreeView() { };

            mainObject.LastChildFill = true;
            mainObject.Children.Add(_treeView);
        }

        /// <summary>
        /// Asks for confirmation, then finds the account behind the clicked button's tree item. The
        /// root item and accounts flagged BySystem get an error popup instead. The item is removed
        /// only after the service reports success, so the tree and the stored data stay in step.
        /// </summary>
        private void buttonDeleteRow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!PopUp.ShowConfirmDelete(1))
                    return;


                // The button lives inside the item header, so the owning TreeViewItem is found by
                // searching upward from the button.
                TreeViewItem row = (sender as FrameworkElement).SearchParent<TreeViewItem>();
                if (row == null)
                    return;

                var acc = row.DataContext as Common.Model.AccountingAccountsModel;

                if (acc == null)
                {
                    new PopUp(VisualApplicationFramework.TypePopUp.OK, NerpLabels._Labels.Labels.DeleteError, this).ShowEx();
                    return;
                }

                if (acc.BySystem)
                {
                    new PopUp(VisualApplicationFramework.TypePopUp.OK, NerpLabels._Labels.Labels.DeleteError, this).ShowEx();
                    return;
                }

                bool ok = _service.DeleteModel(acc);

                if (ok)
                    (row.SearchParent<TreeViewItem>()).Items.Remove(row);

            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, 1000);
                new PopUp(VisualApplicationFramework.TypePopUp.OK, NerpLabels._Labels.Labels.OperationFailed).ShowEx();
            }
        }

        /// <summary>
        /// Opens the wizard on the clicked item's account. When a saved model comes back, the item
        /// is replaced in place.
        /// </summary>
        private void buttonEditRow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewItem parent = (sender as FrameworkElement).SearchParent<TreeViewItem>();
                var acc = parent?.DataContext as AccountingAccountsModel;

                if (acc != null)
                {
                    AccountingAccountsModel accAcc = _service.GetAccountingAccounts(new AccountingAccountFilter() { ID = acc.ID }).FirstOrDefault();


                    // The wizard receives the item's current model plus the non-sub accounts from
                    // the last search as candidate main accounts. Its saved result is what gets
                    // redrawn.
                    accAcc = addOrUpdate(new Wizard.Wizard_AccountingAccount(parent.DataContext as Common.Model.AccountingAccountsModel, NerpLabels._Labels.Labels.WizardAccountingAccounts, _accAccounts.Where(a => a.IsSubAccount==false).ToArray()), NerpLabels._Labels.Labels.Edit_Img.ToBitmap());

                    // Rebuilds the item at its old position: for example, an item at index 2 is
                    // removed, and costrTreeItem inserts the saved model at index 2. Its children
                    // are rebuilt from the returned SubAccounts.
                    if (accAcc != null)//occorre ridisegnare
                    {
                        TreeViewItem main = parent.SearchParent<TreeViewItem>();
                        int index = main.Items.IndexOf(parent);
                        main.Items.Remove(parent);
                        costrTreeItem( main, accAcc,index);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, 1000);
                new PopUp(VisualApplicationFramework.TypePopUp.OK, NerpLabels._Labels.Labels.OperationFailed).ShowEx();
            }
        }

        /// <summary>
        /// Creates a new account under the clicked item. On an account item, the new model's
        /// MainAccountID is that account's ID. On the root item, which carries no account, an empty
        /// model is used, so a top-level account is created.
        /// </summary>
        private void Add_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var row = (sender as FrameworkElement).SearchParent<TreeViewItem>();
            AccountingAccountsModel NewRow = null;
            
            // If no enclosing tree item is found, nothing is created.
            if (row != null)
            {
                if (row.DataContext is AccountingAccountsModel data)
                    NewRow = addOrUpdate(new Wizard.Wizard_AccountingAccount(new AccountingAccountsModel() { MainAccountID = data.ID }, NerpLabels._Labels.Labels.WizardAccountingAccounts, _accAccounts.Where(a => a.IsSubAccount == false).ToArray()), NerpLabels._Labels.Labels.Edit_Img.ToBitmap());
                else
                    if (!(row.DataContext is AccountingAccountsModel))
                    NewRow = addOrUpdate(new Wizard.Wizard_AccountingAccount(new AccountingAccountsModel(),NerpLabels._Labels.Labels.WizardAccountingAccounts, _accAccounts.Where(a => a.IsSubAccount == false).ToArray()), NerpLabels._Labels.Labels.Edit_Img.ToBitmap());

            }

            // The new item is built under the clicked item with the default index 0.
            if (NewRow != null)
                costrTreeItem(row, NewRow);

        }

        /// <summary>
        /// The service call runs on the calling thread before the task starts. Everything in the
        /// task that touches controls goes through Dispatcher.Invoke, which blocks the task until
        /// the UI thread has run the step.
        /// </summary>
        private void search()
        {
            _accAccounts = _service.GetAccountingAccounts(new AccountingAccountFilter(true) { All = true });

            Task.Run(() =>
            {

                TreeViewItem main = null;
                // Invoke is synchronous, so main is assigned before the loop below reads it.
                Dispatcher?.Invoke(() =>
                {
                    // buttonEnable only queues its change with BeginInvoke, so the buttons are
                    // disabled after this delegate finishes.
                    buttonEnable(false);
                    _treeView.Items.Clear();

                    main = _treeView.AddTreeViewItemStandard(NerpLabels._Labels.Labels.MainAccount, NerpLabels._Labels.Labels.MainAccount_Img, TreeViewItemDictionary.TreeViewStandardThin, ImageDictionary.ImageStandardThinner, LabelDictionary.LabelTreeviewMain);
                    // The root's add button calls Add_Click. Because the root has no account
                    // DataContext, it creates top-level accounts.
                    Button badd = (main.Header as DockPanel).AddButton("", NerpLabels._Labels.Labels.Add_Img, ButtonDictionary.ButtonDeleteInline, ImageDictionary.ImageBackground, LabelDictionary.LabelNavigationButton);
                    badd.Click += Add_Click ;
                    setButtonStart(badd);
                    main.Selected += ViewItem_Selected;
                    main.Unselected += ViewItem_Unselected;
                    main.IsExpanded = false;
                });

                // Only top-level accounts are built here; sub-accounts come from the recursion in
                // costrTreeItem. Each account is a separate Invoke, so the UI thread can process
                // other messages between them.
                var toCreate = _accAccounts.Where(t => t.MainAccountID == 0).ToArray();
                for (int i = 0; i < toCreate.Length; i++)
                {
                    var account = toCreate[i];
                    Dispatcher?.Invoke(() => costrTreeItem(main, account));
                }

                Dispatcher?.Invoke(()=> buttonEnable(true));

            });
        }


        /// <summary>
        /// Docks the inline button to the right and hides it until ViewItem_Selected shows it.
        /// Hidden, unlike Collapsed, keeps its layout space, so the header does not shift when the
        /// buttons appear.
        /// </summary>
        private void setButtonStart(Button btn)
        {
            DockPanel.SetDock(btn, Dock.Right);
            btn.Visibility = System.Windows.Visibility.Hidden;
            btn.VerticalAlignment = System.Windows.VerticalAlignment.Center;

        }

        /// <summary>
        /// Adds an item labelled "name (short name)" for acc under parent at index and wires its
        /// buttons. Sub-accounts get only edit and delete, so they cannot receive children from
        /// this page. Other accounts get add, edit and delete. If they have sub-accounts, those are
        /// built beneath them recursively.
        /// </summary>
        private TreeViewItem costrTreeItem( TreeViewItem parent, AccountingAccountsModel acc,int index=0)
        {
            TreeViewItem treeItem;
            Button b;

            if (acc.IsSubAccount)
            {

                
                treeItem = parent.AddTreeViewItemStandard(acc.AccountingAccount + " (" + acc.AccountingAccountShort + ")", NerpLabels._Labels.Labels.SubAccount_Img, TreeViewItemDictionary.TreeViewStandardThin, ImageDictionary.ImageStandardThinner, LabelDictionary.LabelTreeviewMediumPlus,index);
                b = (treeItem.Header as DockPanel).AddButton("", NerpLabels._Labels.Labels.Edit_Img, ButtonDictionary.ButtonDeleteInline_small, ImageDictionary.ImageDeleteInline_Small, LabelDictionary.LabelNavigationButton);
                b.Click += buttonEditRow_Click;
                setButtonStart(b);
                b = (treeItem.Header as DockPanel).AddButton("", NerpLabels._Labels.Labels.Delete_Img, ButtonDictionary.ButtonDeleteInline_small, ImageDictionary.ImageDeleteInline_Small, LabelDictionary.LabelNavigationButton);
                b.Click += buttonDeleteRow_Click;
                setButtonStart(b);
                
            }
            else if (acc.SubAccounts == null || acc.SubAccounts.Length == 0)
            {
                treeItem = parent.AddTreeViewItemStandard(acc.AccountingAccount + " (" + acc.AccountingAccountShort + ")", NerpLabels._Labels.Labels.Account_Img, TreeViewItemDictionary.TreeViewStandardThin, ImageDictionary.ImageDeleteInline_Small, LabelDictionary.LabelTreeviewMain,index);
                b = (treeItem.Header as DockPanel).AddButton("", NerpLabels._Labels.Labels.Add_Img, ButtonDictionary.ButtonDeleteInline_small, ImageDictionary.ImageDeleteInline_Small, LabelDictionary.LabelNavigationButton);
                b.Click += Add_Click;
                setButtonStart(b);
                b = (treeItem.Header as DockPanel).AddButton("", NerpLabels._Labels.Labels.Edit_Img, ButtonDictionary.ButtonDeleteInline_small, ImageDictionary.ImageDeleteInline_Small, LabelDictionary.LabelNavigationButton);
                b.Click += buttonEditRow_Click;
                setButtonStart(b);
                b = (treeItem.Header as DockPanel).AddButton("", NerpLabels._Labels.Labels.Delete_Img, ButtonDictionary.ButtonDeleteInline_small, ImageDictionary.ImageDeleteInline_Small, LabelDictionary.LabelNavigationButton);
                b.Click += buttonDeleteRow_Click;
                setButtonStart(b);
                


            }
            else
            {

                
                treeItem = parent.AddTreeViewItemStandard(acc.AccountingAccount + " (" + acc.AccountingAccountShort + ")", NerpLabels._Labels.Labels.Account_Img, TreeViewItemDictionary.TreeViewStandardThin, ImageDictionary.ImageDeleteInline_Small, LabelDictionary.LabelTreeviewMain,index);
                b = (treeItem.Header as DockPanel).AddButton("", NerpLabels._Labels.Labels.Add_Img, ButtonDictionary.ButtonDeleteInline_small, ImageDictionary.ImageDeleteInline_Small, LabelDictionary.LabelNavigationButton);
                b.Click += Add_Click;
                setButtonStart(b);
                b = (treeItem.Header as DockPanel).AddButton("", NerpLabels._Labels.Labels.Edit_Img, ButtonDictionary.ButtonDeleteInline_small, ImageDictionary.ImageDeleteInline_Small, LabelDictionary.LabelNavigationButton);
                b.Click += buttonEditRow_Click;
                setButtonStart(b);
                b = (treeItem.Header as DockPanel).AddButton("", NerpLabels._Labels.Labels.Delete_Img, ButtonDictionary.ButtonDeleteInline_small, ImageDictionary.ImageDeleteInline_Small, LabelDictionary.LabelNavigationButton);
                b.Click += buttonDeleteRow_Click;
                setButtonStart(b);

                // Recursive calls pass no index, so each child uses the default 0.
                foreach (var subacc in acc.SubAccounts)
                    costrTreeItem( treeItem, subacc);

            }


            treeItem.IsExpanded = false;
            // Edit, delete and add read the account from this DataContext, so it must stay the
            // item's model.
            treeItem.DataContext = acc;
            treeItem.Selected += ViewItem_Selected;
            treeItem.Unselected += ViewItem_Unselected;


            return treeItem;
        }

              
        /// <summary>
        /// Hides every button in the item's header DockPanel when the item loses selection.
        /// </summary>
        private void ViewItem_Unselected(object sender, RoutedEventArgs e)
        {
            var item = sender as TreeViewItem;
            if (item != null)
            {
                var dp = item.Header as DockPanel;
                if (dp != null)
                {
                    foreach (var o in dp.Children)
                    {
                        var b = o as Button;
                        if (b != null)
                            b.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }

            // Selected and Unselected bubble to ancestor TreeViewItems. Marking them handled keeps
            // the parent items from toggling their own buttons too.
            e.Handled = true;
        }

        /// <summary>
        /// Shows the header buttons of the newly selected item only.
        /// </summary>
        private void ViewItem_Selected(object sender, RoutedEventArgs e)
        {
            var item = sender as TreeViewItem;
            if (item != null )
            {
                var dp = item.Header as DockPanel;
                if (dp != null)
                {
                    foreach (var o in dp.Children)
                    {
                        var b = o as Button;
                        if (b != null)
                            b.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Empties the tree but keeps _accAccounts, so the wizard's account list still comes from
        /// the last search.
        /// </summary>
        private void btnClearClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                buttonEnable(false);
                _treeView.Items.Clear();
                buttonEnable(true);
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, 1000);
                new PopUp(VisualApplicationFramework.TypePopUp.OK, NerpLabels._Labels.Labels.OperationFailed).ShowEx();
            }
        }

        private void btnSearchClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                search();
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, 1000);
                new PopUp(VisualApplicationFramework.TypePopUp.OK, NerpLabels._Labels.Labels.OperationFailed).ShowEx();
            }
        }

        private void btnCloseClick(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Marshals the enable state of the three navigation buttons through BeginInvoke, so it can
        /// be called from any thread. Calls run in the order they were queued, which is why the
        /// false then true calls in btnClearClick leave the buttons enabled.
        /// </summary>
        private void buttonEnable(bool enable)
        {
            base.Dispatcher.BeginInvoke((Action)(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnClose.IsEnabled = enable;

            }));

        }

        /// <summary>
        /// Shows the wizard as a modal dialog. When it is confirmed and yields a model, the model
        /// is saved through the service and the stored result is returned. It returns null on
        /// cancel. It also returns null, with an error popup, when the model cannot be read or the
        /// save returns null. Callers treat null as "nothing to redraw".
        /// </summary>
        private AccountingAccountsModel addOrUpdate(VisualApplicationFramework.AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap logo)
        {

            PageWizard wndw = new PageWizard(this, ancestralStepWizard, NerpLabels._Labels.Labels.AccountingAccounts, logo, new VisualApplicationFramework.CanSave(UtilityModules.CanSave), false, WindowsDictionary.WindowsMenu);


            if (wndw.ShowDialog().Value)
            {
                AccountingAccountsModel newAccAccounts;
                if (wndw.TryGetModel(out newAccAccounts))
                {
                    newAccAccounts = _service.AddOrUpdate(newAccAccounts);
                    if (newAccAccounts == null)
                    {
                        PopUp winPop = new PopUp(VisualApplicationFramework.TypePopUp.OK, NerpLabels._Labels.Labels.AddOrUpdateError, this);
                        winPop.ShowEx();
                    }
                    else
                    {
                        return newAccAccounts;
                    }
                }
                else
                {
                    PopUp winPop = new PopUp(VisualApplicationFramework.TypePopUp.OK, NerpLabels._Labels.Labels.AddOrUpdateError, this);
                    winPop.ShowEx();
                }

            }
            return null;
            
        }

        /// <summary>
        /// Drops the references to the tree view and the loaded accounts when the page is disposed.
        /// </summary>
        protected override void OnDispose()
        {
            _treeView = null;
            _accAccounts = null;
            


        }

        protected override void OnFinalize()
        {
            
        }

        #endregion
    }
}
