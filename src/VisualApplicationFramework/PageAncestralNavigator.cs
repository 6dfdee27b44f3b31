using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Model;
using Common.Model.Filter;
using NerpLabels._Labels;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.ServerMap;

namespace VisualApplicationFramework
{
    /// <summary>
    /// A list page: a button bar, a filter panel and a grid of records that the page fills
    /// through a virtual navigator. When the window is loaded the page's overrides build it in
    /// this order: CreateButton, CreateFastTabFilter, CreateSummary (if asked), then
    /// CreateVirtualNavigator, which adds the navigator to DetailBlock; then the CanAdd and
    /// CanDelete rules, applied to the page's own type, hide the add and delete buttons.
    /// </summary>
    public abstract partial class PageAncestralNavigator : PageAncestral
    {
        #region Controls

        protected Button _btnSearch;
        protected Button _btnClear;
        protected Button _btnAdd;
        protected Button _btnDeleteTop;
        protected Button _btnExport;
        protected DataGridColumnButtonCustom _btnEditRow;
        protected DataGridColumnButtonCustom _btnDeleteRow;

        /// <summary>
        /// The summary panel CreateSummary added; null on a page without one.
        /// </summary>
        protected WrapPanel _wrapSummary;

        /// <summary>
        /// The box around the summary panel; null on a page without one.
        /// </summary>
        protected GroupBox _summaryGroupBox;

        /// <summary>
        /// The button bar. It exists from the page's construction, so a page may add its own
        /// buttons in its constructor; they follow the buttons of CreateButton.
        /// </summary>
        protected WrapPanel _wrapPanelButton
        {
            get { return _wrapButtons; }
        }

        private readonly WrapPanel _wrapButtons = new WrapPanel { Margin = new Thickness(0, 0, 0, 5) };

        /// <summary>
        /// The row of the filter panel that holds the page's check box filters (check boxes only),
        /// after the filters of CreateFastTabFilter.
        /// </summary>
        protected WrapPanel _wrapCheckBoxes = new WrapPanel();
        private WrapPanel _wrapFilter;

        /// <summary>
        /// Scrolls the filter panel; a page with many filters limits its height.
        /// </summary>
        protected ScrollViewer _filterScrollView;
        private Button _btnAssignServerSlave;

        #endregion Controls

        #region Members

        private readonly CanAdd _canAdd;
        private readonly CanDelete _canDelete;
        private readonly bool _showSummary;

        #endregion Members

        #region Constructors

        /// <param name="title">The page's title, also the window's.</param>
        /// <param name="image">The page's image (the bytes of an image file).</param>
        /// <param name="namePage">The name Home opens the page under.</param>
        /// <param name="CanAdd">Whether this page may add records; null allows it.</param>
        /// <param name="CanDelete">Whether this page may delete records; null allows it.</param>
        /// <param name="showSummary">True adds the summary panel of CreateSummary below the grid.</param>
        protected PageAncestralNavigator(string title, byte[] image, string namePage, CanAdd CanAdd, CanDelete CanDelete, bool showSummary = false)
            : base(namePage)
        {
            _canAdd = CanAdd;
            _canDelete = CanDelete;
            _showSummary = showSummary;

            SuperMain(this, title, image);
        }

        /// <summary>
        /// The same, with the page's image as a bitmap (the pages Home opens with a logo).
        /// </summary>
        protected PageAncestralNavigator(string title, System.Drawing.Bitmap logo, string namePage, CanAdd CanAdd, CanDelete CanDelete, bool showSummary = false)
            : this(title, logo.ToPngBytes(), namePage, CanAdd, CanDelete, showSummary)
        {
        }

        #endregion Constructors

        #region Page building

        /// <summary>
        /// Builds the page; an override that needs the navigator calls this first.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            DockPanel.SetDock(_wrapButtons, Dock.Top);
            DetailBlock.Children.Add(_wrapButtons);
            // Buttons the page added before it was loaded go after its standard ones.
            UIElement[] added = _wrapButtons.Children.Cast<UIElement>().ToArray();
            _wrapButtons.Children.Clear();
            CreateButton(_wrapButtons);
            foreach (UIElement button in added)
                _wrapButtons.Children.Add(button);

            _wrapFilter = new WrapPanel();
            _filterScrollView = new ScrollViewer { Content = _wrapFilter, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            GroupBox filterBox = new GroupBox { Header = Labels.Filter, Content = _filterScrollView, Margin = new Thickness(0, 0, 0, 5) };
            DockPanel.SetDock(filterBox, Dock.Top);
            DetailBlock.Children.Add(filterBox);
            CreateFastTabFilter(_wrapFilter);
            _wrapFilter.Children.Add(_wrapCheckBoxes);

            if (_showSummary)
                CreateSummary();

            // The navigator is added last, so it fills what the bars leave of DetailBlock.
            CreateVirtualNavigator();

            applyRules();
        }

        /// <summary>
        /// Adds the page's buttons to the button bar and assigns the _btn fields.
        /// </summary>
        protected abstract void CreateButton(WrapPanel wrapPanel);

        /// <summary>
        /// Adds the page's filter controls to the filter panel.
        /// </summary>
        protected abstract void CreateFastTabFilter(WrapPanel wrapPanel);

        /// <summary>
        /// Creates the navigator and adds it to DetailBlock.
        /// </summary>
        protected abstract void CreateVirtualNavigator();

        /// <summary>
        /// Adds the columns to the navigator's grid (the navigator calls it).
        /// </summary>
        protected abstract void InitColumnsBinding(DataGridCustom gridView);

        /// <summary>
        /// Adds the summary panel, in a box docked below the grid, and returns it; the page fills it.
        /// </summary>
        protected virtual WrapPanel CreateSummary()
        {
            WrapPanel wrapSummary = new WrapPanel();
            _summaryGroupBox = new GroupBox { Content = wrapSummary, Margin = new Thickness(0, 5, 0, 0) };
            DockPanel.SetDock(_summaryGroupBox, Dock.Bottom);
            DetailBlock.Children.Add(_summaryGroupBox);
            _wrapSummary = wrapSummary;
            return wrapSummary;
        }

        #endregion Page building

        #region Page behaviour

        /// <summary>
        /// Loads the grid again with the current filter.
        /// </summary>
        protected abstract void Search();

        /// <summary>
        /// The filter of the filter panel as it is now; the providers call it before every fetch.
        /// </summary>
        protected abstract GenericFilter GetFilter();

        /// <summary>
        /// Turns the page's buttons on or off, e.g. while the grid loads.
        /// </summary>
        protected abstract void ButtonEnable(bool enable);

        /// <summary>
        /// Empties the filter panel.
        /// </summary>
        protected abstract void ClearFieldFilter();

        /// <summary>
        /// The page's navigator.
        /// </summary>
        protected abstract object GetVirtualNavigator();

        /// <summary>
        /// Called by the grid's "Selected" column after the user ticks a row or its header box;
        /// the column has already set the rows' Selected values, which the page reads when it
        /// needs them, so the base page has nothing more to do.
        /// </summary>
        protected virtual void SelectorHandler(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Added by pages to their grid's SelectionChanged; the row buttons follow the selected
        /// row by themselves (DataGridColumnButtonCustom), so the base page has nothing more to do.
        /// </summary>
        protected virtual void gridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        #endregion Page behaviour

        #region Slave servers

        /// <summary>
        /// On a master server, adds to the button bar a button that assigns the ticked rows
        /// (getSelectedIds, read on click) to the slave servers the user picks among
        /// getServerSlaves; on any other server it adds nothing. Call it from AfterLoad, after
        /// base.AfterLoad.
        /// </summary>
        protected void DrawingBtnAssingServerSlave(EntityType entityType, GetServerSlaves getServerSlaves, AssignServerSlave assignServerSlave, GetSelectedElements getSelectedIds)
        {
            if (GlobalProperty.Instance().Token?.ServerType != ServerType.Master)
                return;

            _btnAssignServerSlave = CiD.AddButton(_wrapButtons, Labels.AssignServerSlave, Labels.AssignServerSlave_Img);
            _btnAssignServerSlave.Click += (sender, e) => assignToServerSlaves(entityType, getServerSlaves, assignServerSlave, getSelectedIds);
        }

        private void assignToServerSlaves(EntityType entityType, GetServerSlaves getServerSlaves, AssignServerSlave assignServerSlave, GetSelectedElements getSelectedIds)
        {
            try
            {
                long[] ids = getSelectedIds()?.ToArray() ?? new long[0];
                if (ids.Length == 0)
                {
                    new PopUp(TypePopUp.Warning, Labels.NoRowsSelected, this).ShowEx();
                    return;
                }

                ServerSlaveModel[] serverSlaves = getServerSlaves(new ServerSlaveFilter { All = true })?.ToArray() ?? new ServerSlaveModel[0];
                ServerSlaveDialog dialog = new ServerSlaveDialog(this, Labels.AssignServerSlave, serverSlaves);
                if (dialog.ShowDialog() != true)
                    return;

                if (assignServerSlave(entityType, ids, dialog.CheckedIds))
                    new PopUp(TypePopUp.Information, Labels.OperationComplete, this).ShowEx();
                else
                    new PopUp(TypePopUp.Error, Labels.OperationFailed, this).ShowEx();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.Error, Labels.OperationFailed, this).ShowEx();
            }
        }

        #endregion Slave servers

        #region Private

        /// <summary>
        /// Hides the add button when this page may not add, and the delete buttons (top and per
        /// row) when it may not delete; the pages' ButtonEnable only turns them on and off, so they
        /// stay hidden.
        /// </summary>
        private void applyRules()
        {
            Type page = GetType();

            if (_canAdd != null && !_canAdd(page))
            {
                if (_btnAdd != null)
                    _btnAdd.Visibility = Visibility.Collapsed;
            }

            if (_canDelete != null && !_canDelete(page))
            {
                if (_btnDeleteTop != null)
                    _btnDeleteTop.Visibility = Visibility.Collapsed;
                if (_btnDeleteRow != null)
                    _btnDeleteRow.Visibility = Visibility.Collapsed;
            }
        }

        #endregion Private
    }
}
