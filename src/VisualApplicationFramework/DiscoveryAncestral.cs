using System;
using System.Windows;
using System.Windows.Controls;
using Common.Helper;
using NerpLabels._Labels;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;

namespace VisualApplicationFramework
{
    /// <summary>
    /// The picker window: a filter box with a search button above the picker's grid
    /// (MainDockPanel, filled by the picker), and Select and Cancel buttons below. Select asks the
    /// picker for its choice (setSelectedRows) and closes the window; ShowEx is true when the user
    /// picked. OnDispose runs when the window closes and OnFinalize when it is collected.
    /// </summary>
    public abstract class DiscoveryAncestral : Window
    {
        #region Constructors

        protected DiscoveryAncestral()
        {
            Width = 900;
            Height = 600;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            DockPanel main = new DockPanel { Margin = new Thickness(8), LastChildFill = true };

            #region Filter bar

            DockPanel filterBar = new DockPanel { LastChildFill = true, Margin = new Thickness(0, 0, 0, 8) };
            DockPanel.SetDock(filterBar, Dock.Top);

            Label lblFilter = new Label { Content = Labels.Filter, VerticalAlignment = VerticalAlignment.Center };
            DockPanel.SetDock(lblFilter, Dock.Left);
            filterBar.Children.Add(lblFilter);

            // Enter starts a search unless the picker takes the key first.
            Button_Search = new Button { Content = Labels.Search, MinWidth = 90, Margin = new Thickness(6, 0, 0, 0), IsDefault = true };
            DockPanel.SetDock(Button_Search, Dock.Right);
            filterBar.Children.Add(Button_Search);

            Filter = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            filterBar.Children.Add(Filter);

            main.Children.Add(filterBar);

            // The picker's own filters (addCustomFilter) go below the filter bar.
            _filterPanel = new StackPanel { Orientation = Orientation.Horizontal };
            DockPanel.SetDock(_filterPanel, Dock.Top);
            main.Children.Add(_filterPanel);

            #endregion Filter bar

            #region Buttons

            StackPanel buttons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 8, 0, 0),
            };
            DockPanel.SetDock(buttons, Dock.Bottom);

            Button btnSelect = new Button { Content = Labels.Select, MinWidth = 90, Margin = new Thickness(6, 0, 0, 0) };
            btnSelect.Click += btnSelectClick;
            buttons.Children.Add(btnSelect);

            Button btnCancel = new Button { Content = Labels.Cancel, MinWidth = 90, Margin = new Thickness(6, 0, 0, 0), IsCancel = true };
            btnCancel.Click += (sender, e) => DialogResult = false;
            buttons.Children.Add(btnCancel);

            main.Children.Add(buttons);

            #endregion Buttons

            MainDockPanel = new DockPanel();
            main.Children.Add(MainDockPanel);

            Content = main;

            Closed += discoveryClosed;
        }

        ~DiscoveryAncestral()
        {
            OnFinalize();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Single: the user picks one row; Multiple: the user ticks rows in SelectorColumn.
        /// </summary>
        public SelectionMode SelectionMode { get; private set; }

        /// <summary>
        /// The text the picker searches for.
        /// </summary>
        public TextBox Filter { get; private set; }

        public Button Button_Search { get; private set; }

        /// <summary>
        /// The area the picker puts its grid in.
        /// </summary>
        public DockPanel MainDockPanel { get; private set; }

        /// <summary>
        /// The check box column of a Multiple picker, created by the picker.
        /// </summary>
        protected DataGridCheckBoxColumnCustom SelectorColumn { get; set; }

        /// <summary>
        /// The panel below the filter bar that holds the picker's own filters.
        /// </summary>
        protected StackPanel _filterPanel;

        #endregion Properties

        #region Public

        /// <summary>
        /// Shows the picker modally; true when the user picked.
        /// </summary>
        public bool ShowEx()
        {
            return ShowDialog() == true;
        }

        #endregion Public

        #region Protected

        /// <summary>
        /// Sets the selection mode, the title and the window's style; the picker calls it first.
        /// </summary>
        protected void DiscoveryInit(SelectionMode selectionMode, string title, WindowsDictionary windowStyle = default)
        {
            SelectionMode = selectionMode;
            Title = title;

            Style style = CiD.GetStyle(windowStyle);
            if (style != null)
                Style = style;

            addCustomFilter(_filterPanel);
        }

        /// <summary>
        /// Adds the picker's own filters to stackPanel (the panel below the filter bar); called by
        /// DiscoveryInit, so what the picker loaded before it is there to fill them.
        /// </summary>
        protected virtual void addCustomFilter(StackPanel stackPanel)
        {
        }

        /// <summary>
        /// Called by SelectorColumn after the user ticks a row or its header box; the column has
        /// already set the rows' Selected values, which setSelectedRows reads.
        /// </summary>
        protected virtual void SelectorHandler(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Stores the user's choice in the picker's result properties; runs when Select is pressed.
        /// </summary>
        protected abstract void setSelectedRows();

        /// <summary>
        /// The picker's navigator.
        /// </summary>
        protected abstract object GetVirtualNavigator();

        /// <summary>
        /// Runs when the window closes: the picker lets go of what it holds.
        /// </summary>
        protected abstract void OnDispose();

        /// <summary>
        /// Runs when the closed window is collected.
        /// </summary>
        protected abstract void OnFinalize();

        #endregion Protected

        #region Private

        /// <summary>
        /// A choice the picker cannot take (no row chosen) is logged and the picker stays open.
        /// </summary>
        private void btnSelectClick(object sender, RoutedEventArgs e)
        {
            try
            {
                setSelectedRows();
                DialogResult = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void discoveryClosed(object sender, EventArgs e)
        {
            Closed -= discoveryClosed;
            OnDispose();
        }

        #endregion Private
    }
}
