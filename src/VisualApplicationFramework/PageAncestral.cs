using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common.GlobalProperties;
using Common.Helper;
using Common.Model;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.Virtualization;

namespace VisualApplicationFramework
{
    /// <summary>
    /// The window every page opened from Home derives from. SuperMain lays it out: a title bar
    /// (TopBlock) with the page's image and title, and the area below (DetailBlock) that the page
    /// fills. AfterLoad runs once the window is loaded; OnDispose runs when it closes and
    /// OnFinalize when it is collected.
    /// </summary>
    public abstract class PageAncestral : Window
    {
        #region Members

        private bool _loaded;

        #endregion Members

        #region Constructors

        /// <param name="namePage">The name Home opens the page under.</param>
        protected PageAncestral(string namePage)
        {
            NamePage = namePage;

            Loaded += pageLoaded;
            Closed += pageClosed;
        }

        ~PageAncestral()
        {
            OnFinalize();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The name Home opens the page under.
        /// </summary>
        public string NamePage { get; private set; }

        /// <summary>
        /// The title bar: the page's image and title. Created by SuperMain.
        /// </summary>
        public DockPanel TopBlock { get; private set; }

        /// <summary>
        /// The page's working area below the title bar. Created by SuperMain.
        /// </summary>
        public DockPanel DetailBlock { get; private set; }

        /// <summary>
        /// True when the page is opened as a modal dialog over another page.
        /// </summary>
        public bool IsDialog { get; set; }

        #endregion Properties

        #region Public

        /// <summary>
        /// Builds the page now (AfterLoad), before it is shown; for a page shown as a dialog. It
        /// is built only once, so the Loaded that follows does not build it again.
        /// </summary>
        public void AfterLoadManually()
        {
            pageLoaded(this, null);
        }

        /// <summary>
        /// Opens the page of type page, registered under namePage in GlobalProperty.OpenWindows;
        /// a page already open under that name is brought forward instead. The page's constructor
        /// takes namePage first, then parameter in order. Returns the window, or null when it
        /// could not be opened (the failure is logged).
        /// </summary>
        public Window ShowWindows(Type page, string namePage, params object[] parameter)
        {
            try
            {
                Dictionary<string, Window> openWindows = GlobalProperty.Instance().OpenWindows;
                if (openWindows.TryGetValue(namePage, out Window openWindow))
                {
                    if (openWindow.WindowState == WindowState.Minimized)
                        openWindow.WindowState = WindowState.Normal;
                    openWindow.Activate();
                    return openWindow;
                }

                List<object> parameters = new List<object> { namePage };
                parameters.AddRange(parameter ?? new object[0]);
                Window window = (Window)Activator.CreateInstance(page, parameters.ToArray());
                register(openWindows, namePage, window);
                window.Show();
                return window;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Opens the page of type page as a modal dialog over this one, registered under namePage
        /// in GlobalProperty.OpenWindows while it is open, in the window style windowsDictionary;
        /// a page already open under that name is brought forward instead. The page's constructor
        /// takes namePage first, then parameter in order. A failure is logged.
        /// </summary>
        public void ShowWindowsAsDialog(Type page, string namePage, WindowsDictionary windowsDictionary, params object[] parameter)
        {
            try
            {
                Dictionary<string, Window> openWindows = GlobalProperty.Instance().OpenWindows;
                if (openWindows.TryGetValue(namePage, out Window openWindow))
                {
                    if (openWindow.WindowState == WindowState.Minimized)
                        openWindow.WindowState = WindowState.Normal;
                    openWindow.Activate();
                    return;
                }

                List<object> parameters = new List<object> { namePage };
                parameters.AddRange(parameter ?? new object[0]);
                PageAncestral dialog = (PageAncestral)Activator.CreateInstance(page, parameters.ToArray());
                dialog.IsDialog = true;
                WindowPlacement.CenterOn(dialog, this);
                Style style = CiD.GetStyle(windowsDictionary);
                if (style != null)
                    dialog.Style = style;
                register(openWindows, namePage, dialog);
                dialog.AfterLoadManually();
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Opens the window that a step of pageWizard asked for when it closed the wizard
        /// (AncestralStepWizard.OpenWindowsAfterClose); nothing when it asked for none.
        /// </summary>
        public void OpenAfterWizard(PageWizard pageWizard)
        {
            if (pageWizard?.WindowAfterClose is (Type window, object[] parameters))
            {
                pageWizard.WindowAfterClose = null;
                ShowWindows(window, window.Name, parameters);
            }
        }

        #endregion Public

        #region Protected

        /// <summary>
        /// CiD.AddVirtualComboBox, for the pages that call it on themselves.
        /// </summary>
        protected VirtualComboBox<T> AddVirtualComboBox<T>(FrameworkElement parent, string text, IItemsProvider<T> provider, int pageSize,
            string displayMemberPath, string selectedValuePath = "ID",
            LabelDictionary style = default,
            ComboboxDictionary comboboxDictionary = default) where T : Models
        {
            return CiD.AddVirtualComboBox(parent, text, provider, pageSize, displayMemberPath, selectedValuePath, style, comboboxDictionary);
        }

        /// <summary>
        /// Gives window its title and icon and replaces its content with the title bar
        /// (TopBlock) above an empty DetailBlock that takes the rest of the window.
        /// </summary>
        protected void SuperMain(Window window, string title, byte[] image)
        {
            ImageSource imageSource = ImageSourceFactory.FromBytes(image);

            window.Title = title;
            if (imageSource != null)
                window.Icon = imageSource;

            DockPanel root = new DockPanel { LastChildFill = true };

            TopBlock = new DockPanel { LastChildFill = false, Margin = new Thickness(5) };
            DockPanel.SetDock(TopBlock, Dock.Top);
            if (imageSource != null)
            {
                Image titleImage = new Image { Source = imageSource, Width = 32, Height = 32, Margin = new Thickness(0, 0, 8, 0) };
                DockPanel.SetDock(titleImage, Dock.Left);
                TopBlock.Children.Add(titleImage);
            }
            TextBlock titleText = new TextBlock
            {
                Text = title,
                FontSize = 18,
                FontWeight = FontWeights.Bold,
                VerticalAlignment = VerticalAlignment.Center,
            };
            DockPanel.SetDock(titleText, Dock.Left);
            TopBlock.Children.Add(titleText);
            root.Children.Add(TopBlock);

            DetailBlock = new DockPanel { LastChildFill = true, Margin = new Thickness(5) };
            root.Children.Add(DetailBlock);

            window.Content = root;
        }

        /// <summary>
        /// Lays DetailBlock out as a button bar on top, filled by createButton, and a panel that
        /// fills what the bar leaves; returns that panel.
        /// </summary>
        protected DockPanel AddButtonBarAndArea(Action<WrapPanel> createButton)
        {
            WrapPanel wrapButtons = new WrapPanel { Margin = new Thickness(0, 0, 0, 5) };
            DockPanel.SetDock(wrapButtons, Dock.Top);
            DetailBlock.Children.Add(wrapButtons);
            createButton(wrapButtons);

            // Added last, so it fills what the button bar leaves of DetailBlock.
            DockPanel area = new DockPanel { LastChildFill = true };
            DetailBlock.Children.Add(area);
            return area;
        }

        /// <summary>
        /// Runs once, when the window has been loaded.
        /// </summary>
        protected virtual void AfterLoad(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs when the window closes: the page lets go of what it holds.
        /// </summary>
        protected abstract void OnDispose();

        /// <summary>
        /// Runs when the closed window is collected.
        /// </summary>
        protected abstract void OnFinalize();

        #endregion Protected

        #region Private

        private void pageLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded comes again when the window is shown again; the page is built only once.
            if (_loaded)
                return;

            _loaded = true;
            AfterLoad(sender, e);
        }

        /// <summary>
        /// Registers window under namePage until it closes, whatever NamePage the page gives itself.
        /// </summary>
        private static void register(Dictionary<string, Window> openWindows, string namePage, Window window)
        {
            openWindows.Add(namePage, window);
            window.Closed += (sender, e) =>
            {
                if (openWindows.TryGetValue(namePage, out Window registered) && registered == window)
                    openWindows.Remove(namePage);
            };
        }

        private void pageClosed(object sender, EventArgs e)
        {
            Loaded -= pageLoaded;
            Closed -= pageClosed;

            // The page leaves the open windows under its name, so ShowWindows opens it anew.
            Dictionary<string, Window> openWindows = GlobalProperty.Instance().OpenWindows;
            if (openWindows.TryGetValue(NamePage ?? string.Empty, out Window registered) && registered == this)
                openWindows.Remove(NamePage);

            OnDispose();
        }

        #endregion Private
    }
}
