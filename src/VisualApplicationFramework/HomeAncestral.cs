using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace VisualApplicationFramework
{
    /// <summary>
    /// The home window's base: HomeMain lays it out with the window bar (server, user and time) on
    /// top, the menu trees on the left (treeMenu above, treeMenuLogout below) and the content panel
    /// on the right, where the selected menu item adds its groups of buttons (AddGroup). The pages
    /// open through ShowWindows, once by name.
    /// </summary>
    public abstract class HomeAncestral : PageAncestral
    {
        #region Members

        private Label _lblServer;
        private Label _lblUser;
        private Label _lblTimer;
        private DispatcherTimer _timer;

        protected TreeView treeMenu;
        protected TreeView treeMenuLogout;

        #endregion Members

        #region Constructors

        /// <param name="namePage">The name the window is known under.</param>
        protected HomeAncestral(string namePage)
            : base(namePage)
        {
            WinBarStackPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            WinBar = WinBarStackPanel;
            WinHiddenButton = new Button { Content = "_", Width = 30, Margin = new Thickness(4, 0, 0, 0) };
            WinHiddenButton.Click += (sender, e) => WindowState = WindowState.Minimized;
            _lblServer = new Label { VerticalAlignment = VerticalAlignment.Center };
            _lblUser = new Label { VerticalAlignment = VerticalAlignment.Center };
            _lblTimer = new Label { VerticalAlignment = VerticalAlignment.Center };
            WinBarStackPanel.Children.Add(_lblServer);
            WinBarStackPanel.Children.Add(_lblUser);
            WinBarStackPanel.Children.Add(_lblTimer);
            WinBarStackPanel.Children.Add(WinHiddenButton);
            treeMenu = new TreeView { BorderThickness = new Thickness(0) };
            treeMenuLogout = new TreeView { BorderThickness = new Thickness(0) };
            ContentGridPanel = new StackPanel { Margin = new Thickness(5) };
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The window bar: server, user, time, and the buttons the home window adds.
        /// </summary>
        public StackPanel WinBar { get; private set; }

        /// <summary>
        /// The same bar, for the code that asks for it as a stack panel.
        /// </summary>
        public StackPanel WinBarStackPanel { get; private set; }

        /// <summary>
        /// The bar's last button: it minimises the window.
        /// </summary>
        public Button WinHiddenButton { get; private set; }

        /// <summary>
        /// The panel the selected menu item fills with its groups.
        /// </summary>
        public StackPanel ContentGridPanel { get; private set; }

        /// <summary>
        /// The server the client is connected to, as the window bar shows it.
        /// </summary>
        public string WinServer
        {
            get { return _lblServer.Content as string; }
            set { _lblServer.Content = value; }
        }

        /// <summary>
        /// The logged-in user, as the window bar shows it.
        /// </summary>
        public string WinUser
        {
            get { return _lblUser.Content as string; }
            set { _lblUser.Content = value; }
        }

        /// <summary>
        /// The time the window bar shows; HomeMain keeps it current.
        /// </summary>
        public string WinTimer
        {
            get { return _lblTimer.Content as string; }
            set { _lblTimer.Content = value; }
        }

        #endregion Properties

        #region Protected

        /// <summary>
        /// Lays out the home window: title and icon, the window bar, the menu (headed by menuImage)
        /// with its two trees, and the content panel. The time in the bar is refreshed every second.
        /// </summary>
        protected void HomeMain(Window window, string title, Bitmap image, Bitmap menuImage)
        {
            window.Title = title;
            ImageSource icon = ImageSourceFactory.FromBitmap(image);
            if (icon != null)
                window.Icon = icon;
            window.WindowState = WindowState.Maximized;

            DockPanel root = new DockPanel { LastChildFill = true };

            DockPanel bar = new DockPanel { LastChildFill = false, Margin = new Thickness(5) };
            DockPanel.SetDock(bar, Dock.Top);
            if (icon != null)
            {
                System.Windows.Controls.Image titleImage = new System.Windows.Controls.Image { Source = icon, Width = 32, Height = 32, Margin = new Thickness(0, 0, 8, 0) };
                DockPanel.SetDock(titleImage, Dock.Left);
                bar.Children.Add(titleImage);
            }
            TextBlock titleText = new TextBlock { Text = title, FontSize = 18, FontWeight = FontWeights.Bold, VerticalAlignment = VerticalAlignment.Center };
            DockPanel.SetDock(titleText, Dock.Left);
            bar.Children.Add(titleText);
            DockPanel.SetDock(WinBar, Dock.Right);
            bar.Children.Add(WinBar);
            root.Children.Add(bar);

            DockPanel menu = new DockPanel { LastChildFill = true, Width = 220, Margin = new Thickness(5) };
            DockPanel.SetDock(menu, Dock.Left);
            ImageSource menuIcon = ImageSourceFactory.FromBitmap(menuImage);
            if (menuIcon != null)
            {
                System.Windows.Controls.Image menuHeader = new System.Windows.Controls.Image { Source = menuIcon, Height = 32, Margin = new Thickness(0, 0, 0, 5) };
                DockPanel.SetDock(menuHeader, Dock.Top);
                menu.Children.Add(menuHeader);
            }
            DockPanel.SetDock(treeMenuLogout, Dock.Bottom);
            menu.Children.Add(treeMenuLogout);
            menu.Children.Add(treeMenu);
            root.Children.Add(menu);

            root.Children.Add(new ScrollViewer { Content = ContentGridPanel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            window.Content = root;

            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += (sender, e) => WinTimer = DateTime.Now.ToString();
            _timer.Start();
            Closed += (sender, e) => _timer.Stop();
        }

        /// <summary>
        /// Adds a menu entry to tree. Selecting it empties the content panel before the entry's own
        /// Selected handlers fill it again, and clears the other menu's selection, so that an
        /// entry selected there gives Selected again when it is chosen next.
        /// </summary>
        protected TreeViewItem AddTreeViewItemHome(TreeView tree, string text, byte[] image)
        {
            TreeViewItem item = new TreeViewItem { Header = menuHeader(text, image) };
            item.Selected += (sender, e) =>
            {
                ContentGridPanel.Children.Clear();
                if ((tree == treeMenu ? treeMenuLogout : treeMenu).SelectedItem is TreeViewItem selected)
                    selected.IsSelected = false;
            };
            tree.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Adds an entry to the lower menu.
        /// </summary>
        protected TreeViewItem AddTreeViewItemHomeLogOut(TreeView tree, string text, byte[] image)
        {
            return AddTreeViewItemHome(tree, text, image);
        }

        /// <summary>
        /// Adds a titled group to the content panel and returns it; its buttons go in its wrap panel.
        /// </summary>
        protected GroupBox AddGroup(string title, byte[] image)
        {
            StackPanel header = menuHeader(title, image);
            GroupBox group = new GroupBox { Header = header, Margin = new Thickness(5), Content = new WrapPanel() };
            ContentGridPanel.Children.Add(group);
            return group;
        }

        /// <summary>
        /// Opens the page as ShowWindows does, but a page already open under namePage is closed
        /// first, so it opens again with the parameters given now.
        /// </summary>
        protected Window ShowWindowsForced(Type page, string namePage, params object[] parameter)
        {
            if (Common.GlobalProperties.GlobalProperty.Instance().OpenWindows.TryGetValue(namePage, out Window openWindow))
                openWindow.Close();
            return ShowWindows(page, namePage, parameter);
        }

        #endregion Protected

        #region Private

        private static StackPanel menuHeader(string text, byte[] image)
        {
            StackPanel header = new StackPanel { Orientation = Orientation.Horizontal };
            ImageSource source = ImageSourceFactory.FromBytes(image);
            if (source != null)
                header.Children.Add(new System.Windows.Controls.Image { Source = source, Width = 24, Height = 24, Margin = new Thickness(0, 0, 6, 0) });
            header.Children.Add(new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center });
            return header;
        }

        #endregion Private
    }
}
