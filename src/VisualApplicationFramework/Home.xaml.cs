/*
 * Builds the client's main window. A side tree menu fills the content area with groups of buttons
 * that open module windows. The window also shows a dashboard of event rows and pending-send
 * counters, a title-bar alert bell, and a connection-alarm icon. The constructor registers the
 * window globally, subscribes to the client's token, connection and license events, and starts two
 * background loops; both end once _continue turns false. checkerDashboard polls events every five
 * seconds, but only while _updateDashbord is set. The alert loop calls controllaAvvisi every
 * MinutiAvvisi minutes once the window has loaded. Work done off the UI thread reaches controls
 * only through Dispatcher, and _events is replaced whole under _eventsLock rather than edited in
 * place. Sending variations runs sendUpdateOrSync inside a progress-bar worker, which stamps
 * _lastUpdateDate for the archive clean-up offered afterwards.
 */
using Client.Services;
using CR_ClientManagerService;
using System;
using System.Threading.Tasks;
using System.Windows;
using Common.GlobalProperties;
using Common.Model;
using System.Windows.Controls;
using Common.Helper.Extention;
using Common.Helper;
using System.Collections.Generic;
using System.Windows.Media;
using Common.StringFormat;
using VisualApplicationFramework.Controls.CustomControl;
using System.Windows.Data;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Common.Service.ServiceModel.Events;
using StandardHelper.Models.Internal;
using NerpLabels._Labels;
using Common.Enum;
using System.Resources;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using Common.Model.Internal;
using Client.Modules._Items;
using Common.Service.ServiceModel.Items;
using Common.Model.Filter;
using Client.Modules._Groups;
using Client.Modules._Payment;
using Client.Modules._Rates;
using VisualApplicationFramework.Progress_Bar;
using System.IO;
using Common.Service.ServiceModel.ItemLists;
using Client.Modules._ItemList.Wizard;
using Common.Service.ServiceHelper;
using Client.Modules._ItemVariant;
using Common.Service.ServiceModel;
using Common.Service.ServiceModel.CashBarrier;
using StandardHelper;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Logica di interazione per Home.xaml
    /// </summary>
    public partial class Home : HomeAncestral
    {
        #region Variabili

        /// <summary>
        /// Connection whose token, disconnect, reconnect and license events the constructor
        /// subscribes to. It is also handed to every module window opened from this menu and
        /// wrapped by each Service instance created here.
        /// </summary>
        private CR_ClientManagerService.ClientManagerService _client;
        /// <summary>
        /// Service over _client used by the dashboard, the alert polling and the start-up
        /// configuration read. Several click handlers build their own Service around the same
        /// client instead.
        /// </summary>
        private Client.Services.Service _service;
        /// <summary>
        /// Guard used by licenseMsg: while a license popup exists, further license events are
        /// ignored. Each popup's Closed handler sets this back to null, so the next event can show
        /// a new one.
        /// </summary>
        private PopUp _licencePopUp;
        /// <summary>
        /// Connection popup; onReconnect closes it when it is not null.
        /// </summary>
        private PopUp _popUp;
        /// <summary>
        /// Title-bar alarm icon. It starts collapsed, onDisconnect shows it and onReconnect hides
        /// it again, mirroring GlobalProperty.ConnAlarm.
        /// </summary>
        private Image _connAlarmImg;
        /// <summary>
        /// Events bound to the dashboard grid, newest first. Writers never edit this list: they
        /// build a new list and swap the reference under _eventsLock, so a grid still bound to the
        /// previous list is not changed underneath it.
        /// </summary>
        private List<EventModel> _events = new List<EventModel>();
        /// <summary>
        /// Taken around every read-and-replace of _events by the background refresh, the merge in
        /// updateValueMonitor and the delete button.
        /// </summary>
        private readonly object _eventsLock = new object();
        /// <summary>
        /// Loop flag shared by the dashboard and alert loops. OnDispose and OnFinalize clear it,
        /// and each loop only notices at its next check, after its current sleep ends.
        /// </summary>
        private bool _continue = true;
        /// <summary>
        /// Event grid; null until createMonitorEvent runs, which is why the rebinding in
        /// updateValueMonitor checks it first.
        /// </summary>
        private DataGrid _dtgEvents;
        /// <summary>
        /// True only while the General page with its dashboard is shown. createMonitor sets it;
        /// each other section builder clears it on entry, so checkerDashboard stops calling the
        /// server as soon as another menu entry is selected.
        /// </summary>
        private bool _updateDashbord = false;
        /// <summary>
        /// Latest counters from the server. They are kept in fields even before the labels exist,
        /// so the next UI update can paint values fetched earlier.
        /// </summary>
        private int _activePromos = 0;
        private int _itemsToSend = 0;
        private int _promoToSend = 0;
        private int _priceToSend = 0;
        private int _activeCash = 0;
        private int _errorCash = 0;
        private int _activeBalance = 0;
        private int _errorBalance = 0;
        private int _activeServer = 0;
        private int _errorServer = 0;
        /// <summary>
        /// Value labels of the overview rows, all null until createMonitorInfo runs.
        /// updateValueMonitor uses _lblItemsToSend as the marker that they exist. _lblActiveServer
        /// and _lblErrorServer are created only on HO servers.
        /// </summary>
        private Label _lblItemsToSend;
        private Label _lblPromoToSend;
        private Label _lblPriceToSend;
        private Label _lblActivePromo;
        private Label _lblActiveCash;
        private Label _lblErrorCash;
        private Label _lblActiveBalance;
        private Label _lblErrorBalance;
        private Label _lblActiveServer;
        private Label _lblErrorServer;
        /// <summary>
        /// Minutes the alert loop sleeps between two calls to controllaAvvisi.
        /// </summary>
        private const int MinutiAvvisi = 5;
        /// <summary>
        /// Bell button in the title bar. It stays null when creaCampanella finds no bar, and
        /// MostraAvvisi then returns at once without touching any control.
        /// </summary>
        private Button _btnAvvisi;
        /// <summary>
        /// Coloured badge over the bell, collapsed when there is nothing to count.
        /// </summary>
        private Border _badgeAvvisi;
        /// <summary>
        /// Count shown inside the badge.
        /// </summary>
        private TextBlock _numeroAvvisi;
        /// <summary>
        /// Single alert panel instance, reused while it stays open and reset to null when it
        /// closes.
        /// </summary>
        private Client.Modules._Avvisi.RiquadroAvvisi _riquadroAvvisi;
        /// <summary>
        /// True until the first GetAvvisi call that does not come back null with a problem; passed
        /// to the service as the first argument of GetAvvisi.
        /// </summary>
        private bool _primoControlloAvvisi;
        /// <summary>
        /// Timestamp taken at the start of each sendUpdateOrSync. Every SendVariations call of that
        /// run and the later DeleteSendVariationsArchive in the completion handlers use this same
        /// value, so it must be set before any of them runs.
        /// </summary>
        private DateTime _lastUpdateDate;
        #endregion
        #region metodi Pubblici
        /// <summary>
        /// Builds the window in a fixed order: XAML components, global registration, alarm icon,
        /// title fields, event subscriptions, Service, background configuration read, first
        /// dashboard fetch, the frame set up by HomeMain, the tree menu, the dashboard loop, and
        /// the alert hook. _primoControlloAvvisi is set before the try so it holds even if start-up
        /// fails.
        /// </summary>
        public Home(string namePage, CR_ClientManagerService.ClientManagerService client)
            : base(namePage)
        {
            _primoControlloAvvisi = true;
            try
            {
                _client = client;
                InitializeComponent();
                // Registered as the global home window before anything else, so other code reading
                // GlobalProperty.Home finds this instance while the rest of the constructor runs.
                GlobalProperty.Instance().Home = this;
                _connAlarmImg = CiD.AddImage(WinBar, NerpLabels._Labels.Labels.ConnAlarm_Img, ImageDictionary.BlinkingButtonIcone);
                _connAlarmImg.ToolTip = NerpLabels._Labels.Labels.ConnAlarm;
                _connAlarmImg.Visibility = Visibility.Collapsed;
                GlobalProperty.Instance().ConnAlarm = false;
                // Name is assigned before the window is added to OpenWindows, because the key used
                // there is Name.
                Name = "Home";
                GlobalProperty.Instance().OpenWindows.Add(Name, this);
                WinServer = GlobalProperty.Instance().CurrServer;
                WinUser = GlobalProperty.Instance().User;
                // The title bar starts with the server, the user and the current time as text; the
                // server text is extended once the configuration arrives.
                WinTimer = DateTime.Now.ToString();

                // From here on, token, connection and license events reach this window. Every
                // handler touches controls only through Dispatcher, so raising them from a non-UI
                // thread is handled.
                _client.OnTokenChanged += onTokenChanged;
                _client.OnDisconnect += onDisconnect;
                _client.OnReconnect += onReconnect;
                _client.OnExpirationLicenseBetween += onExpirationLicenseBetween;
                _client.OnExpiredLicense += onExpiredLicense;

                _service = new Client.Services.Service(_client);
                // Reads the server configuration in the background. CeDiType is stored globally,
                // and the title gets the society name appended: server "X" with society "S" shows
                // "X (S)". A failure is only logged, and the title keeps the plain server name.
                Task.Run(() =>
                {
                    try
                    {
                        ServerConfigModel sc = _service.GetServerConfig(new Common.Model.Filter.ServerConfigFilter(false, false));
                        GlobalProperty.Instance().CeDiType = sc.CeDiType;
                        Dispatcher?.Invoke(() =>
                        {
                            WinServer = GlobalProperty.Instance().CurrServer + " (" + sc.SocietyName + ")";
                        });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                });

                // Fetched before the dashboard labels exist. updateValueMonitor stores the
                // counters in fields and skips the labels while they are null, and createMonitor
                // fetches again once they exist.
                GetAndUpdateValueMonitor();
                HomeMain(this, string.Format(NerpLabels._Labels.Labels.Home, GlobalProperty.Instance().Token.ClientVersion), NerpLabels._Labels.Labels.NERP_Img.ToBitmap(), NerpLabels._Labels.Labels.Menu_Img.ToBitmap());
                /***************************** Alberatura ******************************/
                addTreeItems();
                // Starts the dashboard loop now. It stays idle until the General page sets
                // _updateDashbord.
                checkerDashboard();
                // Only attaches a Loaded handler; the bell and the alert polling start when the
                // window is loaded.
                avviaAvvisi();
            }
            catch (Exception ex)
            {
                // Any failure above is logged and leaves the window partly built. For example, an
                // exception before addTreeItems leaves it without menu, dashboard loop or alerts.
                Logger.Error(ex);
            }
        }
        #endregion

        #region metodi Private

        /// <summary>
        /// Full dashboard refresh in the background. It asks for events with filter 0, where
        /// checkerDashboard passes the last known ID. Only on a successful response does it empty
        /// _events before merging, so the grid ends with just what the server returned. A failed
        /// response leaves both the old list and the counters untouched.
        /// </summary>
        private void GetAndUpdateValueMonitor()
        {
            Task.Run(() =>
            {
                try
                {
                    var res = _service.GetEvents(new Common.Model.Filter.EventsFilter(0));
                    if (res.Result)
                    {
                        lock (_eventsLock)
                        {
                            // Emptied under the lock first, so the merge in updateValueMonitor
                            // rebuilds the list from the response alone instead of adding to the
                            // old one.
                            _events = new List<EventModel>();
                        }
                        updateValueMonitor(res);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            });
        }

        /// <summary>
        /// Keeps the global token current whenever the client reports a new one. Later reads of
        /// Token, such as the ServerType checks in updateValueMonitor, see the new value.
        /// </summary>
        private void onTokenChanged(object sender, TokenModel tokenModel)
        {
            try
            {
                GlobalProperty.Instance().Token = tokenModel;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Both license events go through licenseMsg, which decides from IsExpired whether this is
        /// a warning or an expiry.
        /// </summary>
        private void onExpiredLicense(object sender, Common.Model.Internal.LicenseExpirationInfo licenseExpInfo)
        {
            licenseMsg(licenseExpInfo);
        }

        private void onExpirationLicenseBetween(object sender, Common.Model.Internal.LicenseExpirationInfo licenseExpInfo)
        {
            licenseMsg(licenseExpInfo);
        }

        /// <summary>
        /// Shows at most one license popup at a time, on the UI thread. An unlimited license
        /// produces nothing, and an expired one produces a modal alert followed by application
        /// shutdown. Otherwise a warning appears only when the remaining day count is 15 or less.
        /// Exceptions are logged and swallowed, so a bad payload never reaches the caller.
        /// </summary>
        private void licenseMsg(LicenseExpirationInfo licenseExpInfo)
        {
            // Checked before dispatching. While any license popup is open, repeated events are
            // dropped rather than stacked.
            if (_licencePopUp != null)
            {
                return;
            }
            try
            {
                // Unlimited licenses never produce a message, whatever the other fields say.
                if (!licenseExpInfo.Unlimited)
                {
                    if (licenseExpInfo.IsExpired)
                    {
                        // Invoke waits for the UI thread. The closing of the modal popup and the
                        // Shutdown call both happen inside it, before the handler returns.
                        Dispatcher?.Invoke(() =>
                        {
                            _licencePopUp = new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.LicenseExpired, null);
                            _licencePopUp.Closed += (sender, e) =>
                            {
                                _licencePopUp = null;
                            };
                            // The message is shown modally; the client shuts down once the user
                            // closes it.
                            _licencePopUp.ShowEx();
                            Application.Current.Shutdown();
                        });
                    }
                    else
                    {
                        // A negative day count is taken as positive, and a missing one counts as
                        // 0. For example, -7 gives 7, which is within the 15-day window, so the
                        // warning shows with 7; 20 shows nothing.
                        int days = Math.Abs(licenseExpInfo.ExpirationBetweenDays.GetValueOrDefault());
                        if (days <= 15)
                        {
                            Dispatcher?.Invoke(() =>
                            {
                                _licencePopUp = new PopUp(TypePopUp.Alert, string.Format(NerpLabels._Labels.Labels.LicenseNearToExpire, days), null);
                                _licencePopUp.Closed += (sender, e) =>
                                {
                                    _licencePopUp = null;
                                };
                                // Shown modeless, so the client keeps running. Closing it clears
                                // _licencePopUp, so the next license event can warn again.
                                _licencePopUp.Show();
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        /// <summary>
        /// Clears the global alarm first, then on the UI thread hides the icon and closes the
        /// connection popup if one is open.
        /// </summary>
        private void onReconnect(object sender, EventArgs eventArgs)
        {
            try
            {
                GlobalProperty.Instance().ConnAlarm = false;
                Dispatcher?.Invoke(() =>
                {
                    _connAlarmImg.Visibility = Visibility.Collapsed;
                    if (_popUp != null)
                    {
                        _popUp.Close();
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Raises the global alarm and shows the blinking icon. No popup is shown here, and the
        /// client keeps running.
        /// </summary>
        private void onDisconnect(object sender, EventArgs eventArgs)
        {
            try
            {
                GlobalProperty.Instance().ConnAlarm = true;
                Dispatcher?.Invoke(() =>
                {
                    _connAlarmImg.Visibility = Visibility.Visible;
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void onDisconnectPopUp(object sender, EventArgs eventArgs)
        {
            try
            {
                if (_popUp == null)
                {
                    GlobalProperty.Instance().ConnAlarm = true;
                    Dispatcher?.Invoke(() =>
                    {
                        _connAlarmImg.Visibility = Visibility.Visible;
                        _popUp = new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.ConnError, null);
                        _popUp.ShowEx();
                        if (GlobalProperty.Instance().ConnAlarm)
                        {
                            Application.Current.Shutdown();
                        }
                        _popUp = null;
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Stops both background loops. Each ends after finishing its current sleep: up to five
        /// seconds for the dashboard and up to MinutiAvvisi minutes for alerts.
        /// </summary>
        protected override void OnDispose()
        {
            _continue = false;
        }

        /// <summary>
        /// Same stop as OnDispose, for the finalize path.
        /// </summary>
        protected override void OnFinalize()
        {
            _continue = false;
        }

        #region Components

        /// <summary>
        /// Creates a grid of two equal rows and four equal columns in the content panel and fills
        /// it with the events box and the overview box. It then starts a full refresh and only
        /// after that turns on the 5-second polling. The labels must exist before the refresh's
        /// queued UI update runs, or that update would skip them.
        /// </summary>
        private void createMonitor(object sender, EventArgs e)
        {
            Grid grid = CiD.AddGrid(ContentGridPanel, GridDictionary.Copyright_IconBaseStyle);
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            // Events first, then the overview; GetAndUpdateValueMonitor below relies on both
            // having created their controls.
            createMonitorEvent(grid);
            createMonitorInfo(grid);
            GetAndUpdateValueMonitor();
            _updateDashbord = true;
        }

        private void createMonitorEvent(Grid grid)
        {
            StackPanel titleBarNotification = CiD.AddStackPanel(null, StackPanelDictionary.MainMinimalHorizontal, false);
            CiD.AddImage(titleBarNotification, NerpLabels._Labels.Labels.Events_Img, ImageDictionary.SmallWindowsIcone);
            CiD.AddLabel(titleBarNotification, NerpLabels._Labels.Labels.Events, LabelDictionary.LabelTitleMain);
            GroupBox grBoxEvent = CiD.AddGroupBox(grid, titleBarNotification, GroupBoxDictionary.H1);
            Grid.SetRow(grBoxEvent, 0);
            Grid.SetColumn(grBoxEvent, 0);
            // The events box spans the first three columns of the top row.
            Grid.SetColumnSpan(grBoxEvent, 3);


            /************** DataGrid Header *****************/
            _dtgEvents = CiD.AddDataGrid(grBoxEvent, DataGridDictionary.General);
            // No headers, a fixed 400-pixel height with an automatic scrollbar, and no blank row
            // for adding, since events only come from the server.
            _dtgEvents.HeadersVisibility = DataGridHeadersVisibility.None;
            _dtgEvents.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            _dtgEvents.CanUserAddRows = false;
            _dtgEvents.Height = 400;
            // Binds Timestamp, shown year-first down to seconds in a 160-pixel column. Header
            // takes the remaining width.
            _dtgEvents.Columns.Add(new DataGridTextColumnCustom(
                "Timestamp",
                NerpLabels._Labels.Labels.Date,
                new DataGridLength(160, DataGridLengthUnitType.Pixel),
                LR_StringFormat.YearMonthDayHourMinutSec,
                true,
                BindingMode.OneWay,
                UpdateSourceTrigger.PropertyChanged,
                0,
                null,
                null));

            _dtgEvents.Columns.Add(new DataGridTextColumnCustom(
                "Header",
                NerpLabels._Labels.Labels.Event,
                new DataGridLength(6, DataGridLengthUnitType.Star),
                null,
                true,
                BindingMode.OneWay,
                UpdateSourceTrigger.PropertyChanged,
                0,
                null,
                null));

            // Show
            var btnShow = new DataGridColumnButtonCustom(
                        NerpLabels._Labels.Labels.Zoom_Img,
                        new DataGridLength(50, DataGridLengthUnitType.Pixel),
                        ButtonDictionary.OnlyIconImgStyle);
            _dtgEvents.Columns.Add(btnShow);
            // Opens the selected event's Body in a modal information popup. With no selected
            // EventModel the click does nothing.
            btnShow.OnClick += (ss, ee) =>
            {
                EventModel eventDetail = _dtgEvents.SelectedItem as EventModel;
                if (eventDetail != null)
                {
                    PopUp popUp = new PopUp(TypePopUp.Information, eventDetail.Body, this, TextBlockDictionary.General);
                    popUp.ShowEx();
                }
            };

            // Selecting an unread event marks it read locally, saves it on the server with
            // AddOrUpdateEvent, and refreshes the items so LoadingRow repaints the row in the
            // checked colour. Selecting an event that is already checked makes no server call.
            _dtgEvents.SelectionChanged += (ss, ee) =>
            {
                EventModel eventModel = _dtgEvents.SelectedItem as EventModel;
                if (eventModel != null)
                {
                    if (!eventModel.Checked)
                    {
                        eventModel.Checked = true;
                        eventModel.DataChanged();
                        // Synchronous server call on the UI thread; a failure here is not caught
                        // inside this handler.
                        _service.AddOrUpdateEvent(eventModel);
                        _dtgEvents.Items.Refresh();
                    }
                }
            };

            // Delete
            var btnDelete = new DataGridColumnButtonCustom(
                        NerpLabels._Labels.Labels.Delete_Img,
                        new DataGridLength(50, DataGridLengthUnitType.Pixel),
                        ButtonDictionary.OnlyIconImgStyle);
            _dtgEvents.Columns.Add(btnDelete);
            // Deletes on the server first. Only then is the event dropped from _events, by
            // reference under the lock, and the grid given a filtered copy of its current items.
            // After this the grid holds a list separate from _events until updateValueMonitor
            // rebinds it.
            btnDelete.OnClick += (ss, ee) =>
            {
                try
                {
                    EventModel eventDetail = _dtgEvents.SelectedItem as EventModel;
                    if (eventDetail != null)
                    {
                        _service.DeleteEvents(new[] { eventDetail.ID });
                        lock (_eventsLock)
                        {
                            // Compares references, not IDs, so it removes exactly the object that
                            // was selected in the grid.
                            _events = _events.Where(t => t != eventDetail).ToList();
                        }
                        _dtgEvents.ItemsSource = (_dtgEvents.ItemsSource.Cast<EventModel>().Where(t => t != _dtgEvents.SelectedItem).ToList());
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            };

            // Colours each row as it is generated: GlobalProperty.EventChecked for read events,
            // EventUnChecked for unread ones. This is why the selection handler refreshes the
            // items after marking one.
            _dtgEvents.LoadingRow += (ss, ee) =>
            {
                EventModel eventModel = ee.Row.Item as EventModel;
                if (eventModel != null)
                {
                    if (eventModel.Checked)
                    {
                        ee.Row.Background = GlobalProperty.Instance().EventChecked;
                    }
                    else
                    {
                        ee.Row.Background = GlobalProperty.Instance().EventUnChecked;
                    }
                }
            };

            // Binds to the list current at this moment. Later merges replace _events, and
            // updateValueMonitor rebinds the grid to the new reference.
            _dtgEvents.ItemsSource = _events;
        }

        /// <summary>
        /// Builds the overview box in the top row as a vertical stack of label/value rows. Items,
        /// prices and promos to send each get a button opening the filtered items window. HO
        /// servers also get a clear-archive button and two server rows. The value labels start
        /// empty until updateValueMonitor fills them.
        /// </summary>
        private void createMonitorInfo(Grid grid)
        {
            StackPanel titleBarSystemOverview = CiD.AddStackPanel(null, StackPanelDictionary.MainMinimalHorizontal, false);
            CiD.AddImage(titleBarSystemOverview, NerpLabels._Labels.Labels.Info_Img, ImageDictionary.SmallWindowsIcone);
            CiD.AddLabel(titleBarSystemOverview, NerpLabels._Labels.Labels.Info, LabelDictionary.LabelTitleMain);
            GroupBox grBoxSystemOverview = CiD.AddGroupBox(grid, titleBarSystemOverview, GroupBoxDictionary.H1);
            Grid.SetRow(grBoxSystemOverview, 0);
            Grid.SetColumn(grBoxSystemOverview, 4);

            StackPanel stackMain = CiD.AddStackPanel(grBoxSystemOverview, StackPanelDictionary.MainFatherDown, false);
            StackPanel stacksystemOverviewInfo = CiD.AddStackPanel(stackMain, StackPanelDictionary.MainMinimalHorizontal, false);
            // Element [1] of the returned pair is the value label that updateValueMonitor writes
            // the count into.
            _lblItemsToSend = CiD.AddDoubleLabelBaseStyle(stacksystemOverviewInfo, NerpLabels._Labels.Labels.ItemsToSend, "", LabelDictionary.SystemOverviewBase, LabelDictionary.SystemOverviewValue)[1];

            // Show
            Button btnViewItem = CiD.AddButton(stacksystemOverviewInfo, NerpLabels._Labels.Labels.Items_Img, ButtonDictionary.Table);
            btnViewItem.Click += openItemsToSend;

            // clear
            if (GlobalProperty.Instance().Token.ServerType == ServerType.HO)
            {
                // Only HO servers get the button that clears the send-variations archive.
                Button btnViewClear = CiD.AddButton(stacksystemOverviewInfo, NerpLabels._Labels.Labels.Clear_Img, ButtonDictionary.Table);
                btnViewClear.Click += clearItemsToSendHo;
            }

            stacksystemOverviewInfo = CiD.AddStackPanel(stackMain, StackPanelDictionary.MainMinimalHorizontal, false);
            _lblPriceToSend = CiD.AddDoubleLabelBaseStyle(stacksystemOverviewInfo, NerpLabels._Labels.Labels.PriceToSend, "", LabelDictionary.SystemOverviewBase, LabelDictionary.SystemOverviewValue)[1];

            // Show
            Button btnViewPriceChanged = CiD.AddButton(stacksystemOverviewInfo, NerpLabels._Labels.Labels.Price_Img, ButtonDictionary.Table);
            btnViewPriceChanged.Click += openPriceToSend;

            stacksystemOverviewInfo = CiD.AddStackPanel(stackMain, StackPanelDictionary.MainMinimalHorizontal, false);
            _lblPromoToSend = CiD.AddDoubleLabelBaseStyle(stacksystemOverviewInfo, NerpLabels._Labels.Labels.PromoToSend, "", LabelDictionary.SystemOverviewBase, LabelDictionary.SystemOverviewValue)[1];

            // Show
            Button btnViewPromoChanged = CiD.AddButton(stacksystemOverviewInfo, NerpLabels._Labels.Labels.Promo_Img, ButtonDictionary.Table);
            btnViewPromoChanged.Click += openPromoToSend;

            stacksystemOverviewInfo = CiD.AddStackPanel(stackMain, StackPanelDictionary.MainMinimalHorizontal, false);
            // Active promos use the plain base style and are never recoloured, so
            // updateValueMonitor copies this label's Foreground to reset the others to the neutral
            // colour.
            _lblActivePromo = CiD.AddDoubleLabelBase(stacksystemOverviewInfo, NerpLabels._Labels.Labels.ActivePromo, "", LabelDictionary.SystemOverviewBase)[1];

            // Server rows exist only on HO servers; on other types the two fields stay null.
            if (GlobalProperty.Instance().Token.ServerType == ServerType.HO)
            {
                stacksystemOverviewInfo = CiD.AddStackPanel(stackMain, StackPanelDictionary.MainMinimalHorizontal, false);
                _lblActiveServer = CiD.AddDoubleLabelBase(stacksystemOverviewInfo, NerpLabels._Labels.Labels.ActiveServer, "", LabelDictionary.SystemOverviewBase)[1];

                stacksystemOverviewInfo = CiD.AddStackPanel(stackMain, StackPanelDictionary.MainMinimalHorizontal, false);
                _lblErrorServer = CiD.AddDoubleLabelBase(stacksystemOverviewInfo, NerpLabels._Labels.Labels.ErrorServer, "", LabelDictionary.SystemOverviewBase)[1];
            }

            stacksystemOverviewInfo = CiD.AddStackPanel(stackMain, StackPanelDictionary.MainMinimalHorizontal, false);
            _lblActiveCash = CiD.AddDoubleLabelBase(stacksystemOverviewInfo, NerpLabels._Labels.Labels.ActiveCash, "", LabelDictionary.SystemOverviewBase)[1];

            stacksystemOverviewInfo = CiD.AddStackPanel(stackMain, StackPanelDictionary.MainMinimalHorizontal, false);
            _lblErrorCash = CiD.AddDoubleLabelBase(stacksystemOverviewInfo, NerpLabels._Labels.Labels.ErrorCash, "", LabelDictionary.SystemOverviewBase)[1];

            stacksystemOverviewInfo = CiD.AddStackPanel(stackMain, StackPanelDictionary.MainMinimalHorizontal, false);
            _lblActiveBalance = CiD.AddDoubleLabelBase(stacksystemOverviewInfo, NerpLabels._Labels.Labels.ActiveBalance, "", LabelDictionary.SystemOverviewBase)[1];

            stacksystemOverviewInfo = CiD.AddStackPanel(stackMain, StackPanelDictionary.MainMinimalHorizontal, false);
            _lblErrorBalance = CiD.AddDoubleLabelBase(stacksystemOverviewInfo, NerpLabels._Labels.Labels.ErrorBalance, "", LabelDictionary.SystemOverviewBase)[1];
        }

        /// <summary>
        /// Applies a server response in three steps. It stores the counters, queues a repaint of
        /// the labels, and merges new events into _events before rebinding the grid. It is called
        /// from background threads, so every control access goes through Dispatcher. BeginInvoke
        /// queues the repaint without waiting. A null response skips the counters and the merge but
        /// still repaints the labels with the previous values.
        /// </summary>
        private void updateValueMonitor(GetEventsResponse res)
        {
            try
            {
                // Counters are copied only from a real response; with null, the fields keep their
                // last values.
                if (res != null)
                {
                    _activePromos = res.ActivePromo;
                    _itemsToSend = res.ItemsToSend;
                    _priceToSend = res.PriceToSend;
                    _promoToSend = res.PromoToSend;
                    _activeCash = res.ActiveCash;
                    _errorCash = res.ErrorCash;
                    _activeBalance = res.ActiveBalance;
                    _errorBalance = res.ErrorBalance;
                    _activeServer = res.ActiveServer;
                    _errorServer = res.ErrorServer;
                }
                // Queued without waiting, so the background caller carries on with the merge below
                // while the UI thread repaints.
                Dispatcher?.BeginInvoke(new Action(() =>
                {
                    // The labels exist only after createMonitorInfo, so a refresh started from the
                    // constructor paints nothing here.
                    if (_lblItemsToSend != null)
                    {
                        _lblItemsToSend.Content = _itemsToSend.ToString();
                        _lblPriceToSend.Content = _priceToSend.ToString();
                        _lblPromoToSend.Content = _promoToSend.ToString();
                        _lblActivePromo.Content = _activePromos.ToString();
                        _lblActiveCash.Content = _activeCash.ToString();
                        _lblErrorCash.Content = _errorCash.ToString();
                        _lblActiveBalance.Content = _activeBalance.ToString();
                        _lblErrorBalance.Content = _errorBalance.ToString();
                        // Token is re-read on each repaint. The server labels are checked for null
                        // too, because they are created only when the token said HO at build time.
                        if (GlobalProperty.Instance().Token.ServerType == ServerType.HO)
                        {
                            if (_lblActiveServer != null && _lblErrorServer != null)
                            {
                                _lblActiveServer.Content = _activeServer.ToString();
                                _lblErrorServer.Content = _errorServer.ToString();
                                // Colouring rule: any error count above zero turns red, and any
                                // pending count above zero turns orange. Zero resets the label to
                                // the colour of the active-promo label.
                                if (_errorServer > 0)
                                {
                                    _lblErrorServer.Foreground = System.Windows.Media.Brushes.Red;
                                }
                                else
                                {
                                    _lblErrorServer.Foreground = _lblActivePromo.Foreground;
                                }
                            }
                        }
                        if (_itemsToSend > 0)
                        {
                            _lblItemsToSend.Foreground = System.Windows.Media.Brushes.Orange;
                        }
                        else
                        {
                            _lblItemsToSend.Foreground = _lblActivePromo.Foreground;
                        }
                        if (_priceToSend > 0)
                        {
                            _lblPriceToSend.Foreground = System.Windows.Media.Brushes.Orange;
                        }
                        else
                        {
                            _lblPriceToSend.Foreground = _lblActivePromo.Foreground;
                        }
                        if (_promoToSend > 0)
                        {
                            _lblPromoToSend.Foreground = System.Windows.Media.Brushes.Orange;
                        }
                        else
                        {
                            _lblPromoToSend.Foreground = _lblActivePromo.Foreground;
                        }
                        if (_errorCash > 0)
                        {
                            _lblErrorCash.Foreground = System.Windows.Media.Brushes.Red;
                        }
                        else
                        {
                            _lblErrorCash.Foreground = _lblActivePromo.Foreground;
                        }
                        if (_errorBalance > 0)
                        {
                            _lblErrorBalance.Foreground = System.Windows.Media.Brushes.Red;
                        }
                        else
                        {
                            _lblErrorBalance.Foreground = _lblActivePromo.Foreground;
                        }
                    }
                }));

                // Short-circuit keeps a null response from reaching EventModels; an empty array
                // skips the merge and the rebind.
                if (res != null && res.EventModels.Length > 0)
                {
                    // Sorted oldest first, then each new event is inserted at index 0, so the
                    // newest ends on top. With [E5] and new E6 then E7: E6 gives [E6,E5], and E7
                    // gives [E7,E6,E5].
                    var eventDetail = res.EventModels.OrderBy(o => o.Timestamp);
                    lock (_eventsLock)
                    {
                        // Copy-on-write: the grid may still be bound to the old list, so the merge
                        // works on a copy.
                        var nuovi = new List<EventModel>(_events);
                        foreach (var eventItm in eventDetail)
                        {
                            // Events already present by ID are skipped, so overlapping responses
                            // do not duplicate rows.
                            if (!nuovi.Any(a => a.ID == eventItm.ID))
                            {
                                nuovi.Insert(0, eventItm);
                            }
                        }
                        // Swapped under the lock; readers see either the old list or the complete
                        // new one.
                        _events = nuovi;
                    }
                    // Rebinds only if the grid exists; before the General page is built the merged
                    // list just waits in _events.
                    Dispatcher?.BeginInvoke(new Action(() =>
                    {
                        if (_dtgEvents != null)
                        {
                            try
                            {
                                // Clearing ItemsSource first forces the grid to re-read _events,
                                // even when the reference has not changed.
                                _dtgEvents.ItemsSource = null;
                                _dtgEvents.ItemsSource = _events;
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(ex);
                            }
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Dashboard loop: every five seconds while _continue is true, and only while the General
        /// page is shown, it asks for events newer than the highest ID it holds and merges the
        /// answer. Exceptions are logged, and the loop keeps going.
        /// </summary>
        private void checkerDashboard()
        {
            Task.Run(() =>
            {
                while (_continue)
                {
                    try
                    {
                        if (_updateDashbord)
                        {
                            // The nullable cast makes an empty list give null, which becomes 0.
                            // With IDs 3 and 9 it asks from 9, and with no events from 0, which is
                            // the same filter as a full refresh.
                            long lastid = _events.Max(m => (long?)m.ID).GetValueOrDefault();
                            var res = _service.GetEvents(new Common.Model.Filter.EventsFilter(lastid));
                            updateValueMonitor(res);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                    finally
                    {
                        // Sleeping in finally keeps five seconds between rounds even after an
                        // exception. _continue is checked only after the sleep.
                        System.Threading.Thread.Sleep(5000);
                    }
                }
            });

        }

        /// <summary>
        /// Opens the Items window pre-filtered to items with Trasmitted false, with the wait cursor
        /// shown meanwhile. The price and promo buttons use the same filter plus PriceVariation or
        /// PromoVariation. All three use key Items, and their finally restores the arrow cursor
        /// even when opening fails.
        /// </summary>
        private void openItemsToSend(object sender, RoutedEventArgs e)
        {
            try
            {
                GlobalStaticMethods.MouseStateWait();
                ViewItemFilter itemFilter = new ViewItemFilter(false, false);

                itemFilter.Trasmitted = false;

                ShowWindowsForced(typeof(Client.Modules._Items.Items), "Items", _client, itemFilter);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                GlobalStaticMethods.MouseStateArrow();
            }
        }

        /// <summary>
        /// Same as openItemsToSend, also restricted to items with a price variation.
        /// </summary>
        private void openPriceToSend(object sender, RoutedEventArgs e)
        {
            try
            {
                GlobalStaticMethods.MouseStateWait();
                ViewItemFilter itemFilter = new ViewItemFilter(false, false);

                itemFilter.Trasmitted = false;
                itemFilter.PriceVariation = true;

                ShowWindowsForced(typeof(Client.Modules._Items.Items), "Items", _client, itemFilter);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                GlobalStaticMethods.MouseStateArrow();
            }
        }
        /// <summary>
        /// Same as openItemsToSend, also restricted to items with a promo variation.
        /// </summary>
        private void openPromoToSend(object sender, RoutedEventArgs e)
        {
            try
            {
                GlobalStaticMethods.MouseStateWait();
                ViewItemFilter itemFilter = new ViewItemFilter(false, false);

                itemFilter.Trasmitted = false;
                itemFilter.PromoVariation = true;

                ShowWindowsForced(typeof(Client.Modules._Items.Items), "Items", _client, itemFilter);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                GlobalStaticMethods.MouseStateArrow();
            }
        }

        /// <summary>
        /// Asks for confirmation, then clears the send-variations archive up to now. A false Result
        /// shows the error alert and stops; otherwise an information popup confirms. Declining the
        /// question does nothing.
        /// </summary>
        private void clearItemsToSendHo(object sender, RoutedEventArgs e)
        {
            try
            {
                PopUp popUpItemsToSend = new PopUp(TypePopUp.Confirm, NerpLabels._Labels.Labels.ClearSendVariationsArchive, null);
                popUpItemsToSend.ShowEx();
                if (popUpItemsToSend.DialogResult == true)
                {
                    // The cut-off is the current time; the send handlers instead pass
                    // _lastUpdateDate.
                    var res = _service.DeleteSendVariationsArchive(DateTime.Now);
                    if (!res.Result)
                    {
                        PopUp popUpClearItemsToSendError = new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.ClearVariationsOnError, null);
                        popUpClearItemsToSendError.ShowEx();
                        return;
                    }
                    PopUp popUpClearItemsToSend = new PopUp(TypePopUp.Information, NerpLabels._Labels.Labels.OperationComplete, null);
                    popUpClearItemsToSend.ShowEx();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        #endregion

        #region Avvisi

        // Avvia polling e prepara la campanella per tutti i client.
        private void avviaAvvisi()
        {
            // The bell is created and polling started only on Loaded. The loop checks at once and
            // then every MinutiAvvisi minutes. _continue is tested only after each sleep, so a
            // stop can take up to five minutes to take effect.
            Loaded += (sender, e) =>
            {
                try
                {
                    // Runs before the loop starts, so the first MostraAvvisi call can find the
                    // button.
                    creaCampanella();
                    Task.Run(() =>
                    {
                        while (_continue)
                        {
                            controllaAvvisi();
                            System.Threading.Thread.Sleep(TimeSpan.FromMinutes(MinutiAvvisi));
                        }
                    });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            };
        }

        // Crea il pulsante campanella se c'è la barra della finestra.
        private void creaCampanella()
        {
            // Prefers WinBarStackPanel and falls back to WinBar. With neither, no bell is made,
            // and alerts are still polled but never shown in the title bar.
            var barra = WinBarStackPanel ?? WinBar;
            if (barra == null)
            {
                return;
            }
            // The bell holds a grid with the icon and a red badge containing the count. It stays
            // collapsed until a response reports alerts as active.
            _btnAvvisi = CiD.AddButton(null, NerpLabels._Labels.Labels.Alerts_Img, ButtonDictionary.TitleBar, ImageDictionary.TitleBar);

            var griglia = CiD.AddGrid(null, GridDictionary.BellIcon);
            CiD.AddImage(griglia, NerpLabels._Labels.Labels.Alerts_Img, ImageDictionary.TitleBar);
            _badgeAvvisi = CiD.AddBorder(griglia, BorderDictionary.RedIconDot);
            _numeroAvvisi = CiD.AddTextBlock(_badgeAvvisi, "", TextBlockDictionary.RedIconValue);

            _btnAvvisi.Content = griglia;
            _btnAvvisi.ToolTip = NerpLabels._Labels.Labels.Alerts;
            _btnAvvisi.Visibility = Visibility.Collapsed;
            _btnAvvisi.Click += (sender, e) =>
            {
                apriAvvisi();
            };

            // Inserted just before WinHiddenButton when that button is in the bar, otherwise
            // appended at the end.
            int posizioneFinale = barra.Children.IndexOf(WinHiddenButton);
            if (posizioneFinale < 0)
            {
                barra.Children.Add(_btnAvvisi);
            }
            else
            {
                barra.Children.Insert(posizioneFinale, _btnAvvisi);
            }
        }

        // Chiama il server ogni tot minuti; se ci sono avvisi da mostrare, fa apparire la campanella e, (OPZIONALE) il riquadro.
        private void controllaAvvisi()
        {
            try
            {
                // One alert check. It reads the alerts and, on the UI thread, updates the bell and
                // opens the panel with those flagged DaMostrare. Only after the UI work does it
                // report their Tipo values back with AvvisiMostrati. Exceptions are logged.
                var risposta = _service.GetAvvisi(_primoControlloAvvisi, false, out string problema);
                // A null response with a problem ends the check and leaves _primoControlloAvvisi
                // true, so the next call is still flagged as the first. A null response without a
                // problem carries on and hides the bell.
                if (risposta == null && problema != null)
                {
                    return;
                }
                _primoControlloAvvisi = false;

                // Alerts to pop up exist only when the response is active; a null Avvisi array
                // counts as empty. For example, 4 alerts with 1 flagged DaMostrare gives a list of
                // one.
                var daMostrare = risposta?.Attivi == true ? (risposta.Avvisi ?? new Common.Service.ServiceModel.Avvisi.AvvisoModel[0]).Where(w => w.DaMostrare).ToList() : new List<Common.Service.ServiceModel.Avvisi.AvvisoModel>();
                // Invoke waits, so the bell and the panel are updated before AvvisiMostrati is
                // sent.
                Dispatcher?.Invoke(() =>
                {
                    MostraAvvisi(risposta);
                    if (daMostrare.Count > 0)
                    {
                        mostraRiquadroAvvisi(daMostrare);
                    }
                });
                // Skipped when nothing was shown, so no empty report reaches the server.
                if (daMostrare.Count > 0)
                {
                    _service.AvvisiMostrati(daMostrare.Select(s => s.Tipo).ToArray());
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        // Permette agli altri client avvio apertura di chiedere di cercare subito i dati con controllaAvvisi.
        public void AggiornaAvvisi()
        {
            // Runs a check in the background without waiting, so callers on the UI thread are not
            // blocked by the server call.
            Task.Run(() =>
            {
                controllaAvvisi();
            });
        }

        // Mostra la campanella della UI con le statistiche legate alle notiche non lette.
        // Viene chiamata dal client o dalla finestra degli avvisi su modifica.
        public void MostraAvvisi(Common.Service.ServiceModel.Avvisi.GetAvvisiResponse risposta)
        {
            // Must run on the UI thread; controllaAvvisi calls it through Dispatcher. Without a
            // bell button it does nothing.
            if (_btnAvvisi == null)
            {
                return;
            }
            // No response or inactive alerts hide the bell entirely, badge included.
            if (risposta == null || !risposta.Attivi)
            {
                _btnAvvisi.Visibility = Visibility.Collapsed;
                return;
            }
            _btnAvvisi.Visibility = Visibility.Visible;
            // Alerts for which TestiAvvisi.DaParte returns true are left out of the count and the
            // badge.
            var avvisi = (risposta.Avvisi ?? new Common.Service.ServiceModel.Avvisi.AvvisoModel[0]).Where(w => !Client.Modules._Avvisi.TestiAvvisi.DaParte(w)).ToList();
            _badgeAvvisi.Visibility = avvisi.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            if (avvisi.Count > 0)
            {
                // The badge style is chosen from the highest Livello among the counted alerts. For
                // example, three alerts at levels 1, 2 and 2 show "3" styled for level 2. When
                // nothing is counted the badge is collapsed and its old text is left as is.
                _badgeAvvisi.Style = CiD.GetStyle(Client.Modules._Avvisi.TestiAvvisi.StileBadge(avvisi.Max(m => m.Livello)).ToString());
                _numeroAvvisi.Text = avvisi.Count.ToString();
            }
            // The tooltip shows the no-alerts text, or the formatted text with the count, for
            // example 3.
            _btnAvvisi.ToolTip = avvisi.Count == 0
                ? NerpLabels._Labels.Labels.AlertsBellNone
                : string.Format(NerpLabels._Labels.Labels.AlertsBellTooltip, avvisi.Count);
        }

        /// <summary>
        /// Creates the panel only if none is open and hands it apriAvvisi and segnaLettiRiquadro as
        /// callbacks. Closed clears the field, so the next call builds a fresh panel; an open panel
        /// just receives the new list through Mostra.
        /// </summary>
        private void mostraRiquadroAvvisi(List<Common.Service.ServiceModel.Avvisi.AvvisoModel> avvisi)
        {
            if (_riquadroAvvisi == null)
            {
                _riquadroAvvisi = new Client.Modules._Avvisi.RiquadroAvvisi(this, apriAvvisi, segnaLettiRiquadro);
                _riquadroAvvisi.Closed += (sender, e) =>
                {
                    _riquadroAvvisi = null;
                };
            }
            _riquadroAvvisi.Mostra(avvisi);
        }

        /// <summary>
        /// Marks the given alert types as read in the background. A non-null problem string is
        /// shown in an alert and stops there. On success it re-runs the check so the bell updates,
        /// then asks the open Avvisi window, if any, to reload.
        /// </summary>
        private void segnaLettiRiquadro(Common.Service.ServiceModel.Avvisi.TipoAvviso[] tipi)
        {
            Task.Run(() =>
            {
                var problema = _service.SegnaAvvisiLetti(tipi);
                if (problema != null)
                {
                    Dispatcher?.Invoke(() => new PopUp(TypePopUp.Alert, string.Format(NerpLabels._Labels.Labels.AlertsMarkReadFailed, problema), null).ShowEx());
                    return;
                }
                controllaAvvisi();
                Dispatcher?.Invoke(() =>
                {
                    // The lookup in OpenWindows is by the key "Avvisi"; if the entry is not that
                    // window type, nothing is refreshed.
                    if (GlobalProperty.Instance().OpenWindows.TryGetValue("Avvisi", out var finestra))
                    {
                        (finestra as Client.Modules._Avvisi.Avvisi)?.Aggiorna();
                    }
                });
            });
        }

        /// <summary>
        /// Opens or brings up the alerts window with the wait cursor, restored in finally. A window
        /// that was already open is also told to reload.
        /// </summary>
        private void apriAvvisi()
        {
            try
            {
                GlobalStaticMethods.MouseStateWait();
                // Read before ShowWindows, because afterwards the key can be present whether or
                // not the window was open before.
                bool aperta = GlobalProperty.Instance().OpenWindows.ContainsKey("Avvisi");
                var avvisi = ShowWindows(typeof(Client.Modules._Avvisi.Avvisi), "Avvisi", _client) as Client.Modules._Avvisi.Avvisi;
                if (aperta) // ShowWindows non ha quasi mai l'impostazione per aggiornarmi quando sono già aperta.
                {
                    avvisi?.Aggiorna();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                GlobalStaticMethods.MouseStateArrow();
            }
        }
        #endregion
        /// <summary>
        /// General page. It stops the dashboard polling and adds buttons gated by user level,
        /// server-client flag, retail license and server type. It ends by building the dashboard,
        /// which turns polling back on.
        /// </summary>
        private void createGeneral(object sender, EventArgs e)
        {
            try
            {
                _updateDashbord = false;
                GroupBox grBoxElements = AddGroup(NerpLabels._Labels.Labels.General, NerpLabels._Labels.Labels.General_Img);
                Button btnSellPromo = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.SellPromo, NerpLabels._Labels.Labels.SellPromo_Img);
                btnSellPromo.Click += onSellPromoClick;
                if (GlobalProperty.Instance().Token.User.UserLevel >= UserLevel.All)
                {
                    Button btnSellCashBarrier = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.SellCashBarrier, NerpLabels._Labels.Labels.SellCashBarrier_Img);
                    btnSellCashBarrier.Click += onSellCashBarrierClick;
                }
                if (GlobalProperty.Instance().Token.User.UserLevel >= UserLevel.All)
                {
                    Button btnAdvStatistic = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.AdvancedStatistic, NerpLabels._Labels.Labels.AdvancedStatistic_Img);
                    btnAdvStatistic.Click += onAdvancedStatistic_Click;
                }
                if (GlobalProperty.Instance().Token.User.UserLevel >= UserLevel.All)
                {
                    Button btnAssistenteIa = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.IaAssistant, NerpLabels._Labels.Labels.Info_Img);
                    btnAssistenteIa.Click += onAssistenteIaClick;
                }

                // When this holds, the following buttons go into the new communication group.
                // Otherwise grBoxElements still points at General, and daily closing and send
                // variations are added there.
                if (GlobalProperty.Instance().Token.User.UserLevel >= UserLevel.All && GlobalProperty.Instance().IsServerClient && GlobalProperty.Instance().Token.License.HasRetail())
                {
                    grBoxElements = AddGroup(NerpLabels._Labels.Labels.SystemComunication, NerpLabels._Labels.Labels.SystemCommunications_Img);
                    if (GlobalProperty.Instance().Token.User.UserLevel >= UserLevel.All)
                    {
                        Button btnReImportDailySell = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.ReImportDailySell, NerpLabels._Labels.Labels.ReImportDailySell_Img);
                        btnReImportDailySell.Click += onReImportDailySellClick;
                    }
                }

                // Added to whichever group grBoxElements points at now: communication or General.
                if (GlobalProperty.Instance().Token.User.UserLevel >= UserLevel.All)
                {
                    Button btnDailyClosing = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.DailyClosing, NerpLabels._Labels.Labels.DailyClosing_Img);
                    btnDailyClosing.Click += onDailyClosingClick;
                }

                if (GlobalProperty.Instance().IsServerClient && GlobalProperty.Instance().Token.License.HasRetail())
                {
                    Button btnSendVariations = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.SendVariations, NerpLabels._Labels.Labels.SendVariation_Img);
                    btnSendVariations.Click += onSendVariationsClick;
                    // HO servers get only send variations; other types also get the sync button.
                    if (GlobalProperty.Instance().Token.ServerType != ServerType.HO)
                    {
                        Button btnSyncVariations = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.SendSync, NerpLabels._Labels.Labels.SendSync_Img);
                        btnSyncVariations.Click += onSendSyncClick;
                    }
                }
                // Called last so the dashboard appears below the buttons and sets _updateDashbord
                // true again after the reset above.
                createMonitor(null, null);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Customers page: customers and gift cards, then documents. Rates, payments and payment
        /// ledger entries are left out on UFF servers.
        /// </summary>
        private void createCustomers(object sender, EventArgs e)
        {
            try
            {
                _updateDashbord = false;
                GroupBox grBoxElements = AddGroup(NerpLabels._Labels.Labels.Customers, NerpLabels._Labels.Labels.Customers_Img);
                Button btnCustomers = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.Customers, NerpLabels._Labels.Labels.Customers_Img);
                btnCustomers.Click += OnCustomers_Click;

                Button btnGiftCards = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.GiftCard, NerpLabels._Labels.Labels.GiftCard_Img);
                btnGiftCards.Click += OnGiftCards_Click;


                grBoxElements = AddGroup(NerpLabels._Labels.Labels.Documents, NerpLabels._Labels.Labels.Documents_Img);

                Button btnCustPackingSlip = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.CustPackingSlip, NerpLabels._Labels.Labels.CustPackingSlip_Img);
                btnCustPackingSlip.Click += OnCustPackingSlipBtnClick;

                Button btnCustInvoice = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.CustInvoice, NerpLabels._Labels.Labels.CustInvoice_Img);
                btnCustInvoice.Click += OnCustInvoiceBtnClick;

                if (GlobalProperty.Instance().Token.ServerType != ServerType.UFF)
                {
                    Button btnCustRates = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.Rates, NerpLabels._Labels.Labels.Rates_Img);
                    btnCustRates.Click += OnCustRatesBtnClick;

                    Button btnCustPayment = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.Payments, NerpLabels._Labels.Labels.Payments_Img);
                    btnCustPayment.Click += OnCustPaymentBtnClick;

                    Button btnPaymentCustLedgerEntry = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.PaymentsLedgerEntry, NerpLabels._Labels.Labels.PaymentsLedgerEntry_Img);
                    btnPaymentCustLedgerEntry.Click += OnPaymentCustLedgerEntryBtnClick;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Suppliers page, built like the customers one, with supplier promos and the reading of
        /// documents added. Rates, payments and ledger entries are hidden on UFF servers.
        /// </summary>
        private void createSuppliers(object sender, EventArgs e)
        {
            try
            {
                _updateDashbord = false;
                GroupBox grBoxElements = AddGroup(NerpLabels._Labels.Labels.Suppliers, NerpLabels._Labels.Labels.Suppliers_Img);
                Button btnSuppliers = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.Suppliers, NerpLabels._Labels.Labels.Suppliers_Img);
                btnSuppliers.Click += OnSuppliers_Click;

                Button btnOrders = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.Orders, NerpLabels._Labels.Labels.Orders_Img);
                btnOrders.Click += onOrdersClick;

                Button btnSuppRefPromo = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.SuppRefPromo, NerpLabels._Labels.Labels.SuppRefPromo_Img);
                btnSuppRefPromo.Click += OnSuppRefPromoClick;

                grBoxElements = AddGroup(NerpLabels._Labels.Labels.Documents, NerpLabels._Labels.Labels.Documents_Img);

                Button btnSuppPackingSlip = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.SuppPackingSlip, NerpLabels._Labels.Labels.SuppPackingSlip_Img);
                btnSuppPackingSlip.Click += OnSuppPackingSlipBtnClick;

                Button btnSuppInvoice = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.SuppInvoice, NerpLabels._Labels.Labels.SuppInvoice_Img);
                btnSuppInvoice.Click += OnSuppInvoiceBtnClick;

                Button btnOcr = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.IaReadings, NerpLabels._Labels.Labels.LoadDocLine_Img);
                btnOcr.Click += onLettureIaClick;

                if (GlobalProperty.Instance().Token.ServerType != ServerType.UFF)
                {
                    Button btnSuppRates = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.Rates, NerpLabels._Labels.Labels.Rates_Img);
                    btnSuppRates.Click += OnSuppRatesBtnClick;

                    Button btnSuppPayment = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.Payments, NerpLabels._Labels.Labels.Payments_Img);
                    btnSuppPayment.Click += OnSuppPaymentBtnClick;

                    Button btnPaymentSuppLedgerEntry = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.PaymentsLedgerEntry, NerpLabels._Labels.Labels.PaymentsLedgerEntry_Img);
                    btnPaymentSuppLedgerEntry.Click += OnPaymentSuppLedgerEntryBtnClick;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        /// <summary>
        /// Items page. The list, lots, expirations and groups are open to everyone who reaches it.
        /// Price groups, categories and the stock report need UserLevel All.
        /// </summary>
        private void createItems(object sender, EventArgs e)
        {
            try
            {
                _updateDashbord = false;
                GroupBox grBoxElements = AddGroup(NerpLabels._Labels.Labels.Items, NerpLabels._Labels.Labels.Items_Img);
                Button btnItem = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.Items, NerpLabels._Labels.Labels.Items_Img);
                btnItem.Click += onItemsBtnClick;

                Button btnItemLists = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.ItemLists, NerpLabels._Labels.Labels.itemlists_img);
                btnItemLists.Click += onItemListCLick;

                Button btnItemsLotsAndExp = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.LotsAndExp, NerpLabels._Labels.Labels.LotsAndExp_Img);
                btnItemsLotsAndExp.Click += onItemLotsAndExpCLick;

                Button btnGroupItem = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.Group, NerpLabels._Labels.Labels.GroupItem_Img);
                btnGroupItem.Click += onGroupItemClick;

                if (GlobalProperty.Instance().Token.User.UserLevel >= UserLevel.All)
                {
                    GroupBox grBoxElementsItemConf = AddGroup(NerpLabels._Labels.Labels.ItemsConfiguration, NerpLabels._Labels.Labels.ItemsConfiguration_Img);
                    Button btnPrices = CiD.AddButtonHomePanel(grBoxElementsItemConf, NerpLabels._Labels.Labels.PriceGroups, NerpLabels._Labels.Labels.PriceGroups_Img);
                    btnPrices.Click += OnPriceGroupsBtnClick;

                    Button btnItemsCategory = CiD.AddButtonHomePanel(grBoxElementsItemConf, NerpLabels._Labels.Labels.ItemsCategory, NerpLabels._Labels.Labels.ItemsCategories_Img);
                    btnItemsCategory.Click += OnItemsCategoryBtnClick;

                    GroupBox grBoxElementsItemReport = AddGroup(NerpLabels._Labels.Labels.ItemsReport, NerpLabels._Labels.Labels.ItemsReport_Img);
                    Button btnItemsStock = CiD.AddButtonHomePanel(grBoxElementsItemReport, NerpLabels._Labels.Labels.ItemsStock, NerpLabels._Labels.Labels.ItemsStock_Img);
                    btnItemsStock.Click += OnItemsStockBtnClick;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void createAccountingAccount(object sender, EventArgs e)
        {
            try
            {
                GroupBox grBoxElements = AddGroup(NerpLabels._Labels.Labels.AccountingAccounts, NerpLabels._Labels.Labels.AccountingAccounts_Img);
                Button btnSuppliers = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.AccountingAccounts, NerpLabels._Labels.Labels.AccountingAccounts_Img);
                btnSuppliers.Click += OnAccountingAccountsBtnClick;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        /// <summary>
        /// Management page. Inventory, warehouse adjustments and meat controls need the backend
        /// license. The four ledger views are always added.
        /// </summary>
        private void createManagement(object sender, EventArgs e)
        {
            try
            {
                _updateDashbord = false;
                if (GlobalProperty.Instance().Token.License.HasBackend())
                {
                    GroupBox grBoxElements = AddGroup(NerpLabels._Labels.Labels.Management, NerpLabels._Labels.Labels.Management_Img);
                    Button btnInventories = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.Inventory, NerpLabels._Labels.Labels.Inventary_Img);
                    btnInventories.Click += OnInvetoriesBtnClick;
                    Button btnWarehouseAdj = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.WarehouseAdj, NerpLabels._Labels.Labels.WarehouseAdj_Img);
                    btnWarehouseAdj.Click += OnWarehouseAdjBtnClick;
                    Button btnMeatControls = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.MeatControls, NerpLabels._Labels.Labels.MeatControls_Img);
                    btnMeatControls.Click += OnMeatControlsBtnClick;
                }

                GroupBox grBoxManagementLeadger = AddGroup(NerpLabels._Labels.Labels.Ledgers, NerpLabels._Labels.Labels.Ledger_Img);
                Button btnItemLeadgerEntry = CiD.AddButtonHomePanel(grBoxManagementLeadger, NerpLabels._Labels.Labels.ItemLedgerEntry, NerpLabels._Labels.Labels.ItemLedgerEntry_Img);
                btnItemLeadgerEntry.Click += OnItemLedgerEntryBtnClick;
                Button btnItemValueLeadgerEntry = CiD.AddButtonHomePanel(grBoxManagementLeadger, NerpLabels._Labels.Labels.ItemValueLedgerEntry, NerpLabels._Labels.Labels.ItemValueLedgerEntry_Img);
                btnItemValueLeadgerEntry.Click += OnItemValueLedgerEntryBtnClick;
                Button btnAccountingValueLeadgerEntry = CiD.AddButtonHomePanel(grBoxManagementLeadger, NerpLabels._Labels.Labels.AccountingValueLedgerEntry, NerpLabels._Labels.Labels.AccountingValueLedgerEntry_Img);
                btnAccountingValueLeadgerEntry.Click += OnAccountingValueLedgerEntryBtnClick;
                Button btnPointFidelityLeadgerEntry = CiD.AddButtonHomePanel(grBoxManagementLeadger, NerpLabels._Labels.Labels.PointFidelityLedgerEntry, NerpLabels._Labels.Labels.PointFidelityLedgerEntry_Img);
                btnPointFidelityLeadgerEntry.Click += OnPointFidelityLedgerEntryBtnClick;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Import page. The CeDi imports and the buffer groups need the backend license, a server
        /// client and a non-UFF server; the mobile import group is always added.
        /// </summary>
        private void createImport(object sender, EventArgs e)
        {
            try
            {
                _updateDashbord = false;
                if (GlobalProperty.Instance().Token.License.HasBackend() && GlobalProperty.Instance().IsServerClient && GlobalProperty.Instance().Token.ServerType != ServerType.UFF)
                {
                    GroupBox grBoxElements = AddGroup(NerpLabels._Labels.Labels.CeDi, NerpLabels._Labels.Labels.CeDi_Img);
                    Button btnImportCeDiItem = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.ImportItems, NerpLabels._Labels.Labels.ImportCeDi_Img);
                    btnImportCeDiItem.Click += onImportFromCeDiItem;
                    Button btnImportCeDiPromo = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.ImportPromo, NerpLabels._Labels.Labels.ImportCeDi_Img);
                    btnImportCeDiPromo.Click += onImportFromCeDiPromo;
                    Button btnImportCeDiDocuments = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.ImportDocuments, NerpLabels._Labels.Labels.ImportCeDi_Img);
                    btnImportCeDiDocuments.Click += onImportFromCeDiDocuments;

                    grBoxElements = AddGroup(NerpLabels._Labels.Labels.Buffer, NerpLabels._Labels.Labels.Buffer_Img);
                    Button btnItem = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.BufferItems, NerpLabels._Labels.Labels.Items_Img);
                    btnItem.Click += OnImportItemClick;

                    Button btnBarcode = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.BufferBarcodes, NerpLabels._Labels.Labels.Barcode_Img);
                    btnBarcode.Click += OnImportBarcodeClick;
                    Button btnPromo = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.BufferPromo, NerpLabels._Labels.Labels.SellPromo_Img);
                    btnPromo.Click += OnImportPromoClick;
                    Button btnDocuments = CiD.AddButtonHomePanel(grBoxElements, NerpLabels._Labels.Labels.BufferDocuments, NerpLabels._Labels.Labels.Documents_Img);
                    btnDocuments.Click += OnImportDocumentsClick;
                }

                GroupBox grBoxMobile = AddGroup(NerpLabels._Labels.Labels.ImportMobile, NerpLabels._Labels.Labels.NERP_Img);
                Button btnMobilePackingSlip = CiD.AddButtonHomePanel(grBoxMobile, NerpLabels._Labels.Labels.BufferPackingSlip, NerpLabels._Labels.Labels.SuppPackingSlip_Img);
                btnMobilePackingSlip.Click += OnImportMobilePackingSlipClick;
                Button btnMobileItemList = CiD.AddButtonHomePanel(grBoxMobile, NerpLabels._Labels.Labels.BufferItemList, NerpLabels._Labels.Labels.itemlists_img);
                btnMobileItemList.Click += OnImportMobileItemListClick;
                Button btnMobileOrders = CiD.AddButtonHomePanel(grBoxMobile, NerpLabels._Labels.Labels.BufferOrders, NerpLabels._Labels.Labels.Orders_Img);
                btnMobileOrders.Click += OnImportMobileOrdersClick;
                Button btnMobileInventary = CiD.AddButtonHomePanel(grBoxMobile, NerpLabels._Labels.Labels.BufferInventary, NerpLabels._Labels.Labels.Inventary_Img);
                btnMobileInventary.Click += OnImportMobileInventaryClick;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Restaurant page: configuration, devices and service groups. There are no extra checks
        /// here, since the menu entry already requires the restaurant license.
        /// </summary>
        private void createRestaurant(object sender, EventArgs e)
        {
            try
            {
                _updateDashbord = false;
                GroupBox grBoxRestaurantSettings = AddGroup(NerpLabels._Labels.Labels.Configuration, NerpLabels._Labels.Labels.Configuration_Img);
                Button btnRestaurantIngredients = CiD.AddButtonHomePanel(grBoxRestaurantSettings, NerpLabels._Labels.Labels.RestaurantIngredients, NerpLabels._Labels.Labels.RestaurantIngredients_Img);
                btnRestaurantIngredients.Click += onRestaurantIngredientsBtnClick;
                Button btnRestaurantCategories = CiD.AddButtonHomePanel(grBoxRestaurantSettings, NerpLabels._Labels.Labels.RestaurantCategories, NerpLabels._Labels.Labels.RestaurantCategories_Img);
                btnRestaurantCategories.Click += onRestaurantCategoriesBtnClick;
                Button btnRestaurantHalls = CiD.AddButtonHomePanel(grBoxRestaurantSettings, NerpLabels._Labels.Labels.RestaurantHalls, NerpLabels._Labels.Labels.RestaurantHalls_Img);
                btnRestaurantHalls.Click += onRestaurantHallsBtnClick;
                Button btnRestaurantTables = CiD.AddButtonHomePanel(grBoxRestaurantSettings, NerpLabels._Labels.Labels.RestaurantTableLayout, NerpLabels._Labels.Labels.RestaurantTableLayout_Img);
                btnRestaurantTables.Click += onRestaurantTableLayoutBtnClick;
                Button btnRestaurantPrinter = CiD.AddButtonHomePanel(grBoxRestaurantSettings, NerpLabels._Labels.Labels.RestaurantPrinters, NerpLabels._Labels.Labels.Printer_Img);
                btnRestaurantPrinter.Click += onRestaurantPrintersBtnClick;
                Button btnFormatType = CiD.AddButtonHomePanel(grBoxRestaurantSettings, NerpLabels._Labels.Labels.RestaurantFormats, NerpLabels._Labels.Labels.RestaurantTableService_Img);
                btnFormatType.Click += onRestaurantFormatsBtnClick;


                GroupBox grBoxRestaurantDevice = AddGroup(NerpLabels._Labels.Labels.RestaurantDevices, NerpLabels._Labels.Labels.DeviceWaiter_Img);
                Button btnWaiterDevices = CiD.AddButtonHomePanel(grBoxRestaurantDevice, NerpLabels._Labels.Labels.RestaurantWaiterDevices, NerpLabels._Labels.Labels.DeviceWaiter_Img);
                btnWaiterDevices.Click += onRestaurantWaiterDevicesBtnClick;
                Button btnKitchenDevices = CiD.AddButtonHomePanel(grBoxRestaurantDevice, NerpLabels._Labels.Labels.RestaurantKitchenDevices, NerpLabels._Labels.Labels.DeviceKitchen_Img);
                btnKitchenDevices.Click += onRestaurantKitchenDevicesBtnClick;
                Button btnTableDevices = CiD.AddButtonHomePanel(grBoxRestaurantDevice, NerpLabels._Labels.Labels.RestaurantTableDevices, NerpLabels._Labels.Labels.DeviceTable_Img);
                btnTableDevices.Click += onRestaurantTableDevicesBtnClick;
                Button btnTotemDevices = CiD.AddButtonHomePanel(grBoxRestaurantDevice, NerpLabels._Labels.Labels.RestaurantTotemDevices, NerpLabels._Labels.Labels.DeviceTotem_Img);
                btnTotemDevices.Click += onRestaurantTotemDevicesBtnClick;

                GroupBox grBoxRestaurantService = AddGroup(NerpLabels._Labels.Labels.RestaurantService, NerpLabels._Labels.Labels.RestaurantTableService_Img);
                Button btnRestaurantTableService = CiD.AddButtonHomePanel(grBoxRestaurantService, NerpLabels._Labels.Labels.RestaurantTableService, NerpLabels._Labels.Labels.RestaurantTableService_Img);
                btnRestaurantTableService.Click += onRestaurantTableServiceBtnClick;
                Button btnPendingOrders = CiD.AddButtonHomePanel(grBoxRestaurantService, NerpLabels._Labels.Labels.RestaurantPendingOrders, NerpLabels._Labels.Labels.CashBarrier_Img);
                btnPendingOrders.Click += onRestaurantPendingOrdersBtnClick;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Configuration page. The group is always created, but every button needs UserLevel All,
        /// so lower users see it empty. Server config needs a server client, scheduled execution
        /// also the backend license, and server slaves need backend on HO.
        /// </summary>
        private void createConfiguration(object sender, EventArgs e)
        {
            try
            {
                _updateDashbord = false;
                GroupBox grBoxConfiguration = AddGroup(NerpLabels._Labels.Labels.Configuration, NerpLabels._Labels.Labels.Configuration_Img);
                if (GlobalProperty.Instance().Token.User.UserLevel >= UserLevel.All)
                {
                    if (GlobalProperty.Instance().IsServerClient)
                    {
                        Button btnServerConfigSetting = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.ServerConfig, NerpLabels._Labels.Labels.ServerConfig_Img);
                        btnServerConfigSetting.Click += onServerConfig_Click;
                        if (GlobalProperty.Instance().Token.License.HasBackend())
                        {
                            Button btnScheduledExecution = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.ScheduledExecution, NerpLabels._Labels.Labels.ScheduledExecution_Img);
                            btnScheduledExecution.Click += onScheduledExecution_Click;
                        }
                    }
                    if (GlobalProperty.Instance().Token.License.HasBackend() && GlobalProperty.Instance().Token.ServerType == ServerType.HO)
                    {
                        Button btnServerSlaves = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.ServerSlave, NerpLabels._Labels.Labels.ServerSlave_Img);
                        btnServerSlaves.Click += onServerSlaves;
                    }

                    Button btnClientSetting = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.ClientSetting, NerpLabels._Labels.Labels.ClientSetting_Img);
                    btnClientSetting.Click += onClientSettingClick;

                    Button btnUsers = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.Users, NerpLabels._Labels.Labels.Users_Img);
                    btnUsers.Click += onUsersBtnClick;

                    Button btnVats = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.Vats, NerpLabels._Labels.Labels.Vat_Img);
                    btnVats.Click += onVatsBtnClick;

                    Button btnWarehouses = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.Warehouses, NerpLabels._Labels.Labels.Warehouse_Img);
                    btnWarehouses.Click += onWarehousesBtnClick;

                    Button btnBalances = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.Balances, NerpLabels._Labels.Labels.Balances_Img);
                    btnBalances.Click += onBalanceClick;

                    Button btnCashBarrier = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.CashBarrier, NerpLabels._Labels.Labels.CashBarrier_Img);
                    btnCashBarrier.Click += onCashBarrier;

                    Button btnDepartment = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.Department, NerpLabels._Labels.Labels.Department_Img);
                    btnDepartment.Click += onDepartmentClick;

                    Button btnCashCategories = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.CashCategories, NerpLabels._Labels.Labels.CashCategory_Img);
                    btnCashCategories.Click += onCashCategoriesClick;

                    Button btnNumerations = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.Numerations, NerpLabels._Labels.Labels.Prefix_Img);
                    btnNumerations.Click += onItemPrefix;

                    Button btnPaymentMethods = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.PaymentMethods, NerpLabels._Labels.Labels.PaymentMethod_Img);
                    btnPaymentMethods.Click += onPaymentMethods;

                    Button btnPaymentTypes = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.PaymentTypes, NerpLabels._Labels.Labels.PaymentTypes_Img);
                    btnPaymentTypes.Click += onPaymentTypes;

                    if (GlobalProperty.Instance().Token.ServerType != ServerType.UFF)
                    {
                        Button btnItemVariant = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.ItemVariant, NerpLabels._Labels.Labels.ItemVariant_Img);
                        btnItemVariant.Click += onItemVariant;
                    }

                    Button btnTicketsTypes = CiD.AddButtonHomePanel(grBoxConfiguration, NerpLabels._Labels.Labels.TicketsTypes, NerpLabels._Labels.Labels.TicketsType_Img);
                    btnTicketsTypes.Click += onTicketsTypes;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// About page with remote support, license and update buttons.
        /// </summary>
        private void createAbout(object sender, EventArgs e)
        {
            try
            {
                _updateDashbord = false;
                GroupBox grBoxAbout = AddGroup(NerpLabels._Labels.Labels.About, NerpLabels._Labels.Labels.Info_Img);
                Button btnRemoteSupport = CiD.AddButtonHomePanel(grBoxAbout, NerpLabels._Labels.Labels.RemoteSupport, NerpLabels._Labels.Labels.RemoteSuport_Img);
                btnRemoteSupport.Click += onRemoteSupport;
                Button btnLicense = CiD.AddButtonHomePanel(grBoxAbout, NerpLabels._Labels.Labels.License, NerpLabels._Labels.Labels.License_Img);
                btnLicense.Click += onLicense;
                Button btnUpdate = CiD.AddButtonHomePanel(grBoxAbout, NerpLabels._Labels.Labels.Update, NerpLabels._Labels.Labels.Update_Img);
                btnUpdate.Click += onUpdate;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Opens the import buffer window for items with the wait cursor. Each buffer handler below
        /// passes its own window key, ImportType, title and icon.
        /// </summary>
        private void OnImportItemClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ImportBuffer.ImportBuffer), "ImportBuffer_Item", _client, ImportType.Items, NerpLabels._Labels.Labels.BufferItems, NerpLabels._Labels.Labels.Items_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnImportBarcodeClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ImportBuffer.ImportBuffer), "ImportBuffer_Barcode", _client, ImportType.Barcodes, NerpLabels._Labels.Labels.BufferBarcodes, NerpLabels._Labels.Labels.Barcode_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnImportPromoClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ImportBuffer.ImportBuffer), "ImportBuffer_Promo", _client, ImportType.Promo, NerpLabels._Labels.Labels.BufferPromo, NerpLabels._Labels.Labels.SellPromo_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnImportDocumentsClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ImportBuffer.ImportBuffer), "ImportBuffer_Document", _client, ImportType.Documents, NerpLabels._Labels.Labels.BufferDocuments, NerpLabels._Labels.Labels.Documents_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        /// <summary>
        /// The mobile buffer handlers pass the same arguments as above, with the inventory, item
        /// list, order and packing slip import types.
        /// </summary>
        private void OnImportMobileInventaryClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ImportBuffer.ImportBuffer), "ImportBuffer_NerpMobile_Inventary", _client, ImportType.Inventary, NerpLabels._Labels.Labels.BufferInventary, NerpLabels._Labels.Labels.Inventary_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnImportMobileItemListClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ImportBuffer.ImportBuffer), "ImportBuffer_NerpMobile_ItemList", _client, ImportType.ItemList, NerpLabels._Labels.Labels.BufferItemList, NerpLabels._Labels.Labels.itemlists_img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnImportMobileOrdersClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ImportBuffer.ImportBuffer), "ImportBuffer_NerpMobile_Orders", _client, ImportType.Orders, NerpLabels._Labels.Labels.BufferOrders, NerpLabels._Labels.Labels.Orders_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnImportMobilePackingSlipClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ImportBuffer.ImportBuffer), "ImportBuffer_NerpMobile_PackingSlip", _client, ImportType.PackingSlip, NerpLabels._Labels.Labels.BufferPackingSlip, NerpLabels._Labels.Labels.SuppPackingSlip_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        /// <summary>
        /// Module openers: wait cursor, ShowWindows with the window type, a window key and the
        /// client, then arrow cursor.
        /// </summary>
        private void onServerSlaves(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ServerSlave.ServerSlave), "ServerSlave", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onServerConfig_Click(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ServerConfig.ServerConfig), "ServerConfig", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onScheduledExecution_Click(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ScheduledExecution.ScheduledExecution), "ScheduledExecution", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onAdvancedStatistic_Click(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._AdvancedStatistic.AdvancedStatistic), "AdvancedStatistic", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onClientSettingClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(SolteRel.Modules._ClientSetting.ClientSetting), "ClientSetting", _client);
            GlobalStaticMethods.MouseStateArrow();
        }
        private void OnSuppliers_Click(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Suppliers.Suppliers), "Suppliers", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        /// <summary>
        /// Opens the promo window in buy mode under its own key; the General page opens it in sell
        /// mode.
        /// </summary>
        private void OnSuppRefPromoClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._SellPromo.SellPromo), "SellPromo_Buy", _client, PromoType.Buy);
            GlobalStaticMethods.MouseStateArrow();
        }

        /// <summary>
        /// Document openers pass a DocumentType plus title and icon, with a key per type, for
        /// example Documents_SuppInvoice against Documents_CustInvoice.
        /// </summary>
        private void OnSuppPackingSlipBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Documents.Documents), "Documents_SuppPackingSlip", _client, DocumentType.SuppPackingSlip, NerpLabels._Labels.Labels.SuppPackingSlip, NerpLabels._Labels.Labels.SuppPackingSlip_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onLettureIaClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._LettureIa.LettureIa), "LettureIa", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onAssistenteIaClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._AssistenteIa.AssistenteIa), "AssistenteIa", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnSuppInvoiceBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Documents.Documents), "Documents_SuppInvoice", _client, DocumentType.SuppInvoice, NerpLabels._Labels.Labels.SuppInvoice, NerpLabels._Labels.Labels.SuppInvoice_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        /// <summary>
        /// Rates, payments and payment ledger entries exist in a Passive and an Active version,
        /// chosen by CycleType. The supplier handlers pass Passive and the customer ones Active,
        /// each with its own key.
        /// </summary>
        private void OnSuppRatesBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Rates.Rates), "Rates_Passive", _client, CycleType.Passive, NerpLabels._Labels.Labels.RatesSupp, NerpLabels._Labels.Labels.Rates_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnSuppPaymentBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Payment.Payments), "Payments_Passive", _client, CycleType.Passive, NerpLabels._Labels.Labels.PaymentsSupp, NerpLabels._Labels.Labels.Payments_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnPaymentSuppLedgerEntryBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._PaymentLeadgerEntry.PaymentLeadgerEntry), "PaymentLeadgerEntry_Passive", _client, CycleType.Passive, NerpLabels._Labels.Labels.PaymentsLedgerEntrySupp, NerpLabels._Labels.Labels.PaymentsLedgerEntry_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnCustomers_Click(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Customers.Customers), "Customers", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnGiftCards_Click(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._GiftCards.GiftCards), "GiftCards", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnPaymentCustLedgerEntryBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._PaymentLeadgerEntry.PaymentLeadgerEntry), "PaymentLeadgerEntry_Active", _client, CycleType.Active, NerpLabels._Labels.Labels.PaymentsLedgerEntryCust, NerpLabels._Labels.Labels.PaymentsLedgerEntry_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnCustPackingSlipBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Documents.Documents), "Documents_CustPackingSlip", _client, DocumentType.CustPackingSlip, NerpLabels._Labels.Labels.CustPackingSlip, NerpLabels._Labels.Labels.CustPackingSlip_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnCustInvoiceBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Documents.Documents), "Documents_CustInvoice", _client, DocumentType.CustInvoice, NerpLabels._Labels.Labels.CustInvoice, NerpLabels._Labels.Labels.CustInvoice_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnCustRatesBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Rates.Rates), "Rates_Active", _client, CycleType.Active, NerpLabels._Labels.Labels.RatesCust, NerpLabels._Labels.Labels.Rates_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnCustPaymentBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Payment.Payments), "Payments_Active", _client, CycleType.Active, NerpLabels._Labels.Labels.PaymentsCust, NerpLabels._Labels.Labels.Payments_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onUsersBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules.Users.UserConfig), "UserConfig", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnAccountingAccountsBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._AccountingAccounts.AccountingAccounts), "AccountingAccounts", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onVatsBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules.Vats.VatConfig), "VatConfig", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnInvetoriesBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Documents.Documents), "Documents_Inventary", _client, DocumentType.Inventary, NerpLabels._Labels.Labels.Inventory, NerpLabels._Labels.Labels.Inventary_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnWarehouseAdjBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Documents.Documents), "Documents_WarehouseAdj", _client, DocumentType.WarehouseAdj, NerpLabels._Labels.Labels.WarehouseAdj, NerpLabels._Labels.Labels.WarehouseAdj_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnMeatControlsBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._MeatControls.MeatControls), "MeatControls", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnItemLedgerEntryBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ItemLeadgerEntry.ItemLeadgerEntry), "ItemLeadgerEntry", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnItemValueLedgerEntryBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ItemValueLeadgerEntry.ItemValueLeadgerEntry), "ItemValueLeadgerEntry", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnPointFidelityLedgerEntryBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._PointFidelityLeadgerEntry.PointFidelityLeadgerEntry), "PointFidelityLeadgerEntry", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnAccountingValueLedgerEntryBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._AccountingLeadgerEntry.AccountingLeadgerEntry), "AccountingLeadgerEntry", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onWarehousesBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules.Warehouses.WarehousesConfig), "WarehousesConfig", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnPriceGroupsBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._PriceGroups.PriceGroups), "PriceGroups", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void OnItemsCategoryBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ItemsCategories.ItemsCategories), "ItemsCategories", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onRestaurantCategoriesBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._RestaurantCategories.RestaurantCategories), "RestaurantCategories", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onRestaurantIngredientsBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._RestaurantIngredients.RestaurantIngredients), "RestaurantIngredients", _client);
            GlobalStaticMethods.MouseStateArrow();
        }
        /// <summary>
        /// Stock report: it asks for report type, warehouse, date and two quantity filters in a
        /// modal popup. It then reads the stock and hands the rows to a progress-bar worker for
        /// Excel or PDF output. Without a warehouse or a date nothing happens after the popup
        /// closes. Exceptions are logged and shown as export failed, and the cursor is restored in
        /// finally.
        /// </summary>
        private void OnItemsStockBtnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var service = new Client.Services.Service(_client);
                // Warehouses are loaded before the popup, so the warehouse combo can be filled.
                var warehouses = service.GetWarehouses();

                var popUpConfiguration = new PopUp(TypePopUp.PopUp, NerpLabels._Labels.Labels.ItemsStock, this);
                var cbReportType = CiD.AddComboBox(popUpConfiguration.ControlWrapPanel, NerpLabels._Labels.Labels.ReportType, LabelDictionary.PopUpBaseCompact, ComboboxDictionary.WithError);
                // Report type values: 0 for Excel, 1 for PDF.
                CiD.AddSource(cbReportType,
                    new KeyValue[]
                    {
                        new KeyValue{ Display = "Excel", Value = 0 },
                        new KeyValue{ Display = "Pdf", Value = 1 },
                    }, "Value", "Display");
                var cbWarehouse = CiD.AddComboBox(popUpConfiguration.ControlWrapPanel, NerpLabels._Labels.Labels.Warehouse, LabelDictionary.PopUpBaseCompact, ComboboxDictionary.WithError);
                CiD.AddSource(cbWarehouse, warehouses, "ID", "Warehouse");
                var dtpDate = CiD.AddDatePicker(popUpConfiguration.ControlWrapPanel, NerpLabels._Labels.Labels.Date, LabelDictionary.PopUpBaseCompact, DatePickerDictionary.WithError);
                // The two checkboxes go into the request in this order: Q > 0 first, then Q != 0.
                var chbAvailableQty = CiD.AddCheckBox(popUpConfiguration.ControlWrapPanel, "Q > 0", LabelDictionary.PopUpBaseCompact, CheckBoxDictionary.General, true, false);
                var chbIsAvailableQty = CiD.AddCheckBox(popUpConfiguration.ControlWrapPanel, "Q != 0", LabelDictionary.PopUpBaseCompact, CheckBoxDictionary.General, true, false);

                popUpConfiguration.ShowEx();
                // The wait cursor is set only after the modal popup closes, so the dialog itself
                // shows the normal cursor.
                GlobalStaticMethods.MouseStateWait();
                if (popUpConfiguration.DialogResult == true)
                {
                    if (cbWarehouse.SelectedValue != null)
                    {
                        if (dtpDate.SelectedDate != null)
                        {
                            var result = service.GetItemsStock(new GetItemsStockRequest(
                                dtpDate.SelectedDate.Value,
                                cbWarehouse.SelectedValue.ToIntOrNull().GetValueOrDefault(),
                                chbAvailableQty.IsChecked.GetValueOrDefault(),
                                chbIsAvailableQty.IsChecked.GetValueOrDefault()));

                            var sendProgressBar = new PopUpProgressBar(NerpLabels._Labels.Labels.ItemsStock, NerpLabels._Labels.Labels.ItemsStock_Img.ToBitmap(), false, true, true);

                            // No selection gives null, which becomes 0, so an unset report type
                            // produces Excel.
                            if (cbReportType.SelectedValue.ToIntOrNull().GetValueOrDefault() == 0)
                                sendProgressBar.DoWork += popUpProgressBarExcel_DoWork;
                            else
                                sendProgressBar.DoWork += popUpProgressBarPdf_DoWork;

                            // The rows go to the worker as its argument; the DoWork handlers read
                            // them back from e.Argument.
                            sendProgressBar.StartWorker(result.ItemsStockModels);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.Information, NerpLabels._Labels.Labels.ExportFailed, this).ShowEx();
            }
            finally
            {
                GlobalStaticMethods.MouseStateArrow();
            }
        }

        void popUpProgressBarPdf_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                _ = e.Argument as ItemsStockModel[];
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Excel export. It builds column descriptors from ItemsStockModel, asks for a file name in
        /// a save dialog on the UI thread, and writes the rows there. A missing array does nothing
        /// and a cancelled dialog returns without writing. Exceptions are logged and set e.Cancel.
        /// </summary>
        void popUpProgressBarExcel_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var itemsStockModels = e.Argument as ItemsStockModel[];
                if (itemsStockModels != null)
                {
                    List<KeyString> descriptors = new List<KeyString>();
                    ExportToExcelHelper.ListDescriptorTrue(descriptors, typeof(ItemsStockModel), 2);
                    List<KeyString> descriptorsHeaderReport = new List<KeyString>();
                    System.Windows.Forms.DialogResult dr = System.Windows.Forms.DialogResult.OK;
                    string fileName = null;
                    // Invoke waits, so dr and fileName are filled before the check below reads
                    // them.
                    Dispatcher?.Invoke(() =>
                                {
                                    using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog())
                                    {
                                        dialog.Filter = "xlsx files (*.xlsx)|*.xlsx; |All files (*.*)|*.*";
                                        dialog.RestoreDirectory = false;
                                        dialog.FileName = NerpLabels._Labels.Labels.Stock;

                                        dr = dialog.ShowDialog();
                                        fileName = dialog.FileName;
                                    }
                                });
                    // Anything but OK skips the export.
                    if (dr != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    ExportToExcelHelper.ExportToExcel(descriptors, NerpLabels._Labels.Labels.Stock, itemsStockModels, fileName);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Opens the Items window with a null filter, unlike the dashboard buttons, which pass
        /// untransmitted filters.
        /// </summary>
        private void onItemsBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ViewItemFilter itemFilter = new ViewItemFilter(false, false);

            ShowWindows(typeof(Client.Modules._Items.Items), "Items", _client, null);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onItemPrefix(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ItemPrefix.ItemPrefix), "ItemPrefix", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onPaymentMethods(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._PaymentMethods.PaymentMethods), "PaymentMethods", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onPaymentTypes(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._PaymentTypes.PaymentTypes), "PaymentTypes", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onTicketsTypes(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules.TicketsTypes.TicketsTypeConfig), "TicketsTypeConfig", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onRestaurantHallsBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._RestaurantHalls.RestaurantHalls), "RestaurantHalls", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onRestaurantWaiterDevicesBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._RestaurantWaiterDevices.RestaurantWaiterDevices), "RestaurantWaiterDevices", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onRestaurantKitchenDevicesBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._RestaurantKitchenDevices.RestaurantKitchenDevices), "RestaurantKitchenDevices", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onRestaurantTableDevicesBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._RestaurantTableDevices.RestaurantTableDevices), "RestaurantTableDevices", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onRestaurantTotemDevicesBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._RestaurantTotemDevices.RestaurantTotemDevices), "RestaurantTotemDevices", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onRestaurantPrintersBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._RestaurantPrinters.RestaurantPrinters), "RestaurantPrinters", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onRestaurantFormatsBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._RestaurantFormats.RestaurantFormats), "RestaurantFormats", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onRestaurantTableLayoutBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._RestaurantHalls.RestaurantTableLayout), "RestaurantTableLayout", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onRestaurantTableServiceBtnClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._RestaurantOrder.RestaurantTableService), "RestaurantTableService", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onRestaurantPendingOrdersBtnClick(object sender, RoutedEventArgs e)
        {
            ShowWindows(typeof(Client.Modules._RestaurantOrder.RestaurantPendingOrders), "RestaurantPendingOrders", _client);
        }

        private void onItemVariant(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ItemVariant.ItemVariants), "ItemVariants", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onBalanceClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Balances.Balances), "Balances", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onCashBarrier(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._CashBarriers.CashBarrier), "CashBarrier", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onDepartmentClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Department.Department), "Department", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onCashCategoriesClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._CashCategories.CashCategories), "CashCategories", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onOrdersClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Orders.Orders), "Orders", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onSellPromoClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._SellPromo.SellPromo), "SellPromo_Sell", _client, PromoType.Sell);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onSellCashBarrierClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Documents.Documents), "Documents_SellCashBarrier", _client, DocumentType.SellCashBarrier, NerpLabels._Labels.Labels.SellCashBarrier, NerpLabels._Labels.Labels.SellCashBarrier_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        /// <summary>
        /// Reimports daily sales for one date. The first popup asks for the date and the second
        /// confirms. As elsewhere in this file, a null DialogResult counts as confirmation. Without
        /// a date nothing happens. The result is reported with an information or an error popup.
        /// </summary>
        private void onReImportDailySellClick(object sender, RoutedEventArgs e)
        {
            PopUp popUp = new PopUp(TypePopUp.PopUp, NerpLabels._Labels.Labels.SetSellDailyToImport, null);
            DatePicker dtpFrom = CiD.AddDatePicker(popUp.ControlWrapPanel, NerpLabels._Labels.Labels.Date, LabelDictionary.PopUpBaseCompact, DatePickerDictionary.WithError);
            popUp.ShowEx();
            if (popUp.DialogResult != false)
            {
                if (dtpFrom.SelectedDate != null)
                {
                    PopUp popUp1 = new PopUp(TypePopUp.Confirm, NerpLabels._Labels.Labels.ConfirmReImportDailySell, null);
                    popUp1.ShowEx();
                    if (popUp1.DialogResult != false)
                    {
                        if (new Client.Services.Service(_client).ReImportDailySell(dtpFrom.SelectedDate.GetValueOrDefault()).Result)
                        {
                            new PopUp(TypePopUp.Information, NerpLabels._Labels.Labels.OperationComplete, null).ShowEx();
                        }
                        else
                        {
                            new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.ImportFailed, null).ShowEx();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Daily closing: after confirmation, it reads DailyClosingPath from the server
        /// configuration. If that file exists, the batch runs first, and a failure stops before the
        /// server closing. A missing file skips the batch, and the closing still runs.
        /// </summary>
        private void onDailyClosingClick(object sender, RoutedEventArgs e)
        {
            PopUp popUpConfirm = new PopUp(TypePopUp.Confirm, NerpLabels._Labels.Labels.ConfirmDailyClosing, null);
            popUpConfirm.ShowEx();
            if (popUpConfirm.DialogResult != false)
            {
                Client.Services.Service service = new Client.Services.Service(_client);
                string dailyClosingPath = service.GetServerConfig(new Common.Model.Filter.ServerConfigFilter(false, false)).DailyClosingPath;
                if (File.Exists(dailyClosingPath))
                {
                    if (!ProcessHelper.ExecuteBatch(dailyClosingPath, ""))
                    {
                        new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.DailyClosingOnError, null).ShowEx();
                        return;
                    }
                }
                // The server closing; its Result picks the success or the error popup.
                if (service.DailyClosing().Result)
                {
                    new PopUp(TypePopUp.Information, NerpLabels._Labels.Labels.DailyClosingSuccess, null).ShowEx();
                }
                else
                {
                    new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.DailyClosingOnError, null).ShowEx();
                }
            }
        }
        /// <summary>
        /// After confirmation, runs the items import command configured on the server. A missing
        /// command file or a failed batch shows an alert; success shows nothing.
        /// </summary>
        private void onImportFromCeDiItem(object sender, RoutedEventArgs e)
        {
            PopUp popUpConfirm = new PopUp(TypePopUp.Confirm, NerpLabels._Labels.Labels.ConfirmImportItem, null);
            popUpConfirm.ShowEx();
            if (popUpConfirm.DialogResult != false)
            {
                Client.Services.Service service = new Client.Services.Service(_client);
                var serverConfig = service.GetServerConfig(new Common.Model.Filter.ServerConfigFilter(false, false));
                if (!File.Exists(serverConfig.CeDiImportItemsVarFileCommandPath))
                {
                    new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.ImportCommandNotFound, null).ShowEx();
                    return;
                }
                if (!ProcessHelper.ExecuteBatch(serverConfig.CeDiImportItemsVarFileCommandPath, ""))
                {
                    new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.ImportFailed, null).ShowEx();
                    return;
                }
            }
        }

        /// <summary>
        /// Same flow as the item import, with the promo import command path.
        /// </summary>
        private void onImportFromCeDiPromo(object sender, RoutedEventArgs e)
        {
            PopUp popUpConfirm = new PopUp(TypePopUp.Confirm, NerpLabels._Labels.Labels.ConfirmImportPromo, null);
            popUpConfirm.ShowEx();
            if (popUpConfirm.DialogResult != false)
            {
                Client.Services.Service service = new Client.Services.Service(_client);
                var serverConfig = service.GetServerConfig(new Common.Model.Filter.ServerConfigFilter(false, false));
                if (!File.Exists(serverConfig.CeDiImportPromoFileCommandPath))
                {
                    new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.ImportCommandNotFound, null).ShowEx();
                    return;
                }
                if (!ProcessHelper.ExecuteBatch(serverConfig.CeDiImportPromoFileCommandPath, ""))
                {
                    new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.ImportFailed, null).ShowEx();
                    return;
                }
            }
        }

        /// <summary>
        /// Same flow as the item import, with the documents import command path.
        /// </summary>
        private void onImportFromCeDiDocuments(object sender, RoutedEventArgs e)
        {
            PopUp popUpConfirm = new PopUp(TypePopUp.Confirm, NerpLabels._Labels.Labels.ConfirmImportDocuments, null);
            popUpConfirm.ShowEx();
            if (popUpConfirm.DialogResult != false)
            {
                Client.Services.Service service = new Client.Services.Service(_client);
                var serverConfig = service.GetServerConfig(new Common.Model.Filter.ServerConfigFilter(false, false));
                if (!File.Exists(serverConfig.CeDiImportDocumentsFileCommandPath))
                {
                    new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.ImportCommandNotFound, null).ShowEx();
                    return;
                }
                if (!ProcessHelper.ExecuteBatch(serverConfig.CeDiImportDocumentsFileCommandPath, ""))
                {
                    new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.ImportFailed, null).ShowEx();
                    return;
                }
            }
        }

        /// <summary>
        /// Sends variations through a progress-bar worker. When the run succeeds, the completion
        /// handler offers to clear the archive up to _lastUpdateDate, confirms, refreshes the
        /// dashboard, and offers to open the item list created during the send. A failure before
        /// the worker starts is logged and shown.
        /// </summary>
        private void onSendVariationsClick(object s, RoutedEventArgs ev)
        {
            try
            {
                PopUp popUpSend = new PopUp(TypePopUp.Confirm, NerpLabels._Labels.Labels.ConfirmSendVariations, null);
                popUpSend.ShowEx();
                // Lifted negation: false becomes true and returns; true or null gives null or
                // false and continues. So only an explicit no cancels.
                if (!(popUpSend.DialogResult) ?? false)
                {
                    return;
                }
                // Captured by both lambdas: DoWork writes the list ID, and RunWorkerCompleted
                // reads it afterwards.
                long? currListID = null;
                var progressBarRole = new PopUpProgressBar(NerpLabels._Labels.Labels.SendVariations, NerpLabels._Labels.Labels.SendVariation_Img.ToBitmap(), false, false, false, NerpLabels._Labels.Labels.UpdateInProgress);
                // Exceptions in the send become a false result instead of escaping the worker.
                progressBarRole.DoWork += (sender, e) =>
                {
                    try
                    {
                        bool result = sendUpdateOrSync(progressBarRole, false, out long? listID);
                        e.Result = result;
                        currListID = listID;
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        e.Result = false;
                    }
                };
                // Any result other than false takes the success branch.
                progressBarRole.RunWorkerCompleted += (sender, e) =>
                {
                    try
                    {
                        var service = new Client.Services.Service(_client);
                        if (e.Result is bool risposta && !risposta)
                        {
                            new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.SendVariationsOnError, null).ShowEx();
                        }
                        else
                        {
                            popUpSend = new PopUp(TypePopUp.Confirm, NerpLabels._Labels.Labels.ClearSendVariationsArchive, null);
                            popUpSend.ShowEx();
                            if (popUpSend.DialogResult == true)
                            {
                                // Uses the timestamp of the run that just finished; a failed
                                // clean-up shows its alert and skips the completion message and
                                // the list offer.
                                if (!service.DeleteSendVariationsArchive(_lastUpdateDate).Result)
                                {
                                    new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.ClearVariationsOnError, null).ShowEx();
                                    return;
                                }
                            }
                            new PopUp(TypePopUp.Information, NerpLabels._Labels.Labels.OperationComplete, null).ShowEx();
                            GetAndUpdateValueMonitor();
                            // A list exists only when sendUpdateOrSync created one, which needs a
                            // non-sync send with items and a default price group.
                            if (currListID != null && currListID > 0)
                            {
                                popUpSend = new PopUp(TypePopUp.Confirm, NerpLabels._Labels.Labels.DoYouWantOpenVariationItemList, null);
                                popUpSend.ShowEx();
                                if (popUpSend.DialogResult == true)
                                {
                                    var listaResponse = service.GetItemList((long)currListID);
                                    if (listaResponse.Result)
                                    {
                                        // The key includes the list ID, so each list gets its own
                                        // wizard key.
                                        ShowWindows(typeof(Client.Modules._ItemList.Wizard.Wizard_ItemList), $"ItemList{listaResponse.ItemListModel.ID}", _client, listaResponse.ItemListModel, NerpLabels._Labels.Labels.EditItemList, NerpLabels._Labels.Labels.itemlists_img.ToBitmap());
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.SendVariationsOnError, null).ShowEx();
                    }
                };
                // Nothing is passed in; sendUpdateOrSync reads everything from the server and the
                // global token.
                progressBarRole.StartWorker(null);

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.ClearVariationsOnError, null).ShowEx();
            }
        }

        /// <summary>
        /// Full sync run with the same progress and archive clean-up as send variations, but
        /// without exception handling around the work and without the item-list offer.
        /// </summary>
        private void onSendSyncClick(object s, RoutedEventArgs ev)
        {
            PopUp popUpSend = new PopUp(TypePopUp.Confirm, NerpLabels._Labels.Labels.ConfirmSync, null);
            popUpSend.ShowEx();
            if (!(popUpSend.DialogResult) ?? false)
            {
                return;
            }
            var progressBarRole = new PopUpProgressBar(NerpLabels._Labels.Labels.SendSync, NerpLabels._Labels.Labels.SendSync_Img.ToBitmap(), false, false, false, NerpLabels._Labels.Labels.UpdateInProgress);
            progressBarRole.DoWork += (sender, e) =>
            {
                // The list ID is discarded; in sync mode no list is created.
                bool result = sendUpdateOrSync(progressBarRole, true, out long? listID);
                e.Result = result;
            };
            progressBarRole.RunWorkerCompleted += (sender, e) =>
            {
                var service = new Client.Services.Service(_client);
                if (e.Result is bool risposta && !risposta)
                {
                    new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.SendVariationsOnError, null).ShowEx();
                }
                else
                {
                    popUpSend = new PopUp(TypePopUp.Confirm, NerpLabels._Labels.Labels.ClearSendVariationsArchive, null);
                    popUpSend.ShowEx();
                    if (popUpSend.DialogResult == true)
                    {
                        if (!service.DeleteSendVariationsArchive(_lastUpdateDate).Result)
                        {
                            new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.ClearVariationsOnError, null).ShowEx();
                            return;
                        }
                    }
                    new PopUp(TypePopUp.Information, NerpLabels._Labels.Labels.OperationComplete, null).ShowEx();
                    GetAndUpdateValueMonitor();
                }
            };
            progressBarRole.StartWorker(null);
        }
        /// <summary>
        /// Sends item variations in batches and reports progress. After a count, an optional item
        /// list and a first build call, it sends windows of StepSend items from offset passo, makes
        /// a final call with no window, and runs the batch files the server names. It returns false
        /// at the first failed step. listID is set only when a list was created.
        /// </summary>
        private bool sendUpdateOrSync(PopUpProgressBar progressBarRole, bool sync, out long? listID)
        {
            var prop = GlobalProperty.Instance();
            var currentType = prop.Token.ServerType;

            bool continua = true;
            bool updateBalances = false;
            var service = new Client.Services.Service(_client);
            // One timestamp for the whole run; every SendVariations call and the later archive
            // clean-up use it.
            _lastUpdateDate = DateTime.Now;

            GetItemsCountResponse countResponse;
            // Sync counts all items; a normal send counts only those with Trasmitted false.
            if (sync)
            {
                countResponse = service.GetItemsCount(new ItemsFilter(false, false, false));
            }
            else
            {
                countResponse = service.GetItemsCount(new ItemsFilter(false, false, false) { Trasmitted = false });
            }
            // A failed count aborts before anything is sent, with listID null.
            if (!countResponse.Result)
            {
                listID = null;
                return false;

            }
            int totaleItems = countResponse.Count;


            // Batch size from the client configuration, logged for diagnostics.
            int stepTemp = ConfigurationSetup.Instance().StepSend;
            Logger.VerboseInfo($"Step: {stepTemp}");

            int passo = 0;
            SendVariationsResponse response = null;
            #region Lista da inserire nei documenti.
            long? priceGroupID = service.GetDefaultPriceGroup();
            listID = null;
            // A list is created only for a normal send with items and a positive default price
            // group. It starts with no lines, ItemCount set to the total and a description stamped
            // with _lastUpdateDate; its ID goes along with every send call.
            if (!sync && totaleItems > 0 && priceGroupID != null && priceGroupID > 0)
            {
                var listItem = service.AddOrUpdateItemList(new Common.Model.ItemListModel()
                {
                    ItemCount = totaleItems,
                    ItemListLine = new Common.Model.ItemListLineModel[0],
                    PriceGroupID = (long)priceGroupID,
                    ItemListCode = service.GetItemListCode(),
                    Description = NerpLabels._Labels.Labels.ListCreatedFromSendToCash + " " + _lastUpdateDate.ToString("G"),
                    CreatedBy = prop.User,
                    UpdateBy = prop.User,
                    CreationDate = _lastUpdateDate,
                    UpdateDate = _lastUpdateDate

                });
                listID = listItem.ItemListModel.ID;
            }
            #endregion
            double percent = 0;
            // passo is still 0 here, so this first phase always runs: the call without a window,
            // shown as the build step, at 10 percent.
            if (passo == 0)
            {
                progressBarRole.Set(0, NerpLabels._Labels.Labels.BuildVariations);
                response = service.SendVariations(false, 0, 0, sync, _lastUpdateDate, listID);
                if (response == null || !response.Result)
                {
                    return false;
                }
                // The balance batch later runs only if this first response asked for it.
                updateBalances = response.UpdateBalances;
                percent = 10;
                progressBarRole.Set(percent, $"{NerpLabels._Labels.Labels.SendVariations} {percent} %");
            }
            if (totaleItems > 0)
            {
                do
                {
                    // The last window is trimmed to what is left. With 1050 items and a step of
                    // 200, passo 1000 sends 50.
                    if (passo + stepTemp > totaleItems)
                    {
                        stepTemp = totaleItems - passo;
                    }
                    response = service.SendVariations(true, passo, stepTemp, sync, _lastUpdateDate, listID);
                    if (totaleItems > 0)
                    {
                        // Progress goes from 20 to just under 100 as the windows advance. With
                        // 1000 items and a step of 200 it shows 20, 36, 52, 68 and 84, then 100 at
                        // the end.
                        percent = ((double)(passo) / (double)totaleItems * 80).ToInt() + 20;
                    }
                    else
                    {
                        percent = 20;
                    }
                    progressBarRole.Set(percent, $"{NerpLabels._Labels.Labels.SendVariations} {percent} %");
                    // The server can stop the batching early; the final call is then skipped, and
                    // the last response decides the result.
                    if (response != null && !response.ContinueProcess)
                    {
                        continua = false;
                        break;
                    }
                    if (response == null || !response.Result)
                    {
                        return false;
                    }
                    passo += stepTemp;
                } while (passo < totaleItems);
            }
            // Reached when all windows were sent without an early stop: one more call with no
            // window.
            if (continua)
            {
                //Se è il run finale svuota tutto il resto.
                response = service.SendVariations(true, 0, 0, sync, _lastUpdateDate, listID);
                if (response == null || !response.Result)
                {
                    return false;
                }
            }
            percent = 100;
            progressBarRole.Set(percent, $"{NerpLabels._Labels.Labels.SendVariations} {percent} %");

            if (response?.Result != true)
            {
                return false;
            }
            // The cash batch runs only when the response names one; a failure shows an alert on
            // the UI thread and returns false.
            if (!response.VariationsCashBatchPath.IsNullOrEmpties() && !ProcessHelper.ExecuteBatch(response.VariationsCashBatchPath, ""))
            {
                Dispatcher?.Invoke(() =>
                {
                    new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.SendVariationCashsOnError, null).ShowEx();
                });
                return false;
            }
            // The balance batch needs the first response's UpdateBalances flag and a path in the
            // last response.
            if (updateBalances && !response.VariationsBalanceBatchPath.IsNullOrEmpties() && !ProcessHelper.ExecuteBatch(response.VariationsBalanceBatchPath, ""))
            {
                Dispatcher?.Invoke(() =>
                {
                    new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.SendVariationsBalanceOnError, null).ShowEx();
                });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Item lists, lots and expirations, and item groups open like the other modules; groups
        /// pass GroupsType.Item with their own title.
        /// </summary>
        private void onItemListCLick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ItemList.ItemLists), "ItemLists", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onItemLotsAndExpCLick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._ItemsLotsAndExpirations.ItemsLotsAndExpirations), "ItemsLotsAndExpirations", _client);
            GlobalStaticMethods.MouseStateArrow();
        }

        private void onGroupItemClick(object sender, RoutedEventArgs e)
        {
            GlobalStaticMethods.MouseStateWait();
            ShowWindows(typeof(Client.Modules._Groups.Groups), "Groups_Items", _client, GroupsType.Item, NerpLabels._Labels.Labels.GroupItems, NerpLabels._Labels.Labels.GroupItem_Img.ToBitmap());
            GlobalStaticMethods.MouseStateArrow();
        }

        /// <summary>
        /// Shows the license read-only: registration and expiry dates as day/month/year, the
        /// unlimited text when IsUnlimited is set, module flags, license type and cash limit.
        /// Restaurant device limits are shown only when restaurant is enabled. Any exception, such
        /// as a missing license, is logged as a warning and shown as license not found.
        /// </summary>
        private void onLicense(object sender, EventArgs e)
        {
            LicenseModel license = GlobalProperty.Instance().Token.License;
            try
            {
                PopUp popUp = new PopUp(TypePopUp.Information, NerpLabels._Labels.Labels.License, this);
                TextBox txtboxRegistration = CiD.AddTextBox(popUp.ControlWrapPanel, NerpLabels._Labels.Labels.Registration, TextBoxDictionary.General, LabelDictionary.PopUpBaseCompactWithoutMargin);
                txtboxRegistration.IsReadOnly = true;
                // A missing registration date shows the not-found text instead of a date.
                if (license.Registration == null)
                {
                    txtboxRegistration.Text = NerpLabels._Labels.Labels.RegistrationNotFound;
                }
                else
                {
                    txtboxRegistration.Text = license.Registration.Value.ToString("dd/MM/yyy");
                }
                TextBox txtboxDateLicenseExpired = CiD.AddTextBox(popUp.ControlWrapPanel, NerpLabels._Labels.Labels.DateLicenseExpired, TextBoxDictionary.General, LabelDictionary.PopUpBaseCompactWithoutMargin);
                txtboxDateLicenseExpired.IsReadOnly = true;
                if (license.IsUnlimited)
                {
                    txtboxDateLicenseExpired.Text = NerpLabels._Labels.Labels.Unlimited;
                }
                else
                {
                    // Expiration is read only for non-unlimited licenses; an empty value throws
                    // and ends in the catch below.
                    txtboxDateLicenseExpired.Text = license.Expiration.Value.ToString("dd/MM/yyy");
                }
                // CanMobileLic
                CheckBox canMobileLic = CiD.AddCheckBox(popUp.ControlWrapPanel, NerpLabels._Labels.Labels.Mobile, LabelDictionary.PopUpBaseCompactWithoutMargin, CheckBoxDictionary.WithError, true, false);
                canMobileLic.IsEnabled = false;
                canMobileLic.IsChecked = license.CanMobile;

                // RetailEnabledLic
                CheckBox retailEnabledLic = CiD.AddCheckBox(popUp.ControlWrapPanel, NerpLabels._Labels.Labels.RetailEnabled, LabelDictionary.PopUpBaseCompactWithoutMargin, CheckBoxDictionary.WithError, true, false);
                retailEnabledLic.IsEnabled = false;
                retailEnabledLic.IsChecked = license.RetailEnabled;

                // RestaurantEnabledLic
                CheckBox restaurantEnabledLic = CiD.AddCheckBox(popUp.ControlWrapPanel, NerpLabels._Labels.Labels.RestaurantEnabled, LabelDictionary.PopUpBaseCompactWithoutMargin, CheckBoxDictionary.WithError, true, false);
                restaurantEnabledLic.IsEnabled = false;
                restaurantEnabledLic.IsChecked = license.RestaurantEnabled;

                // LicenseType
                ComboBox cbxLicenseType = CiD.AddComboBox(popUp.ControlWrapPanel, NerpLabels._Labels.Labels.LicenseType, LabelDictionary.PopUpBaseCompactWithoutMargin, ComboboxDictionary.WithError);
                CiD.AddSourceEnum(cbxLicenseType, typeof(StandardHelper.Models.Internal.LicenseType), null);
                cbxLicenseType.IsEnabled = false;
                // The enum value is converted to an int, matching how AddSourceEnum fills the
                // combo.
                cbxLicenseType.SelectedValue = license.LicenseType.ToIntOrNull();


                // MaxCash
                TextBox txtboxCash = CiD.AddTextBox(popUp.ControlWrapPanel, NerpLabels._Labels.Labels.MaxCash, TextBoxDictionary.General, LabelDictionary.PopUpBaseCompactWithoutMargin);
                txtboxCash.Text = license.MaxCash.ToString();
                txtboxCash.IsReadOnly = true;


                if (license.RestaurantEnabled)
                {
                    addLicenseCount(popUp, NerpLabels._Labels.Labels.RestaurantWaiterDevices, license.MaxWaiterDevices);
                    addLicenseCount(popUp, NerpLabels._Labels.Labels.RestaurantKitchenDevices, license.MaxKitchenDevices);
                    addLicenseCount(popUp, NerpLabels._Labels.Labels.RestaurantTableDevices, license.MaxTableDevices);
                    addLicenseCount(popUp, NerpLabels._Labels.Labels.RestaurantTotemDevices, license.MaxTotemDevices);
                }

                popUp.ShowEx();
            }
            catch (Exception ex)
            {
                Logger.Warning(ex);
                PopUp popUp = new PopUp(TypePopUp.Alert, NerpLabels._Labels.Labels.LicenseNotFound, this);
                popUp.ShowEx();
            }
        }

        /// <summary>
        /// Adds one read-only text box with the caption and the number; used for each restaurant
        /// device limit.
        /// </summary>
        private void addLicenseCount(PopUp popUp, string caption, int value)
        {
            TextBox txtboxMaxTableDevices = CiD.AddTextBox(popUp.ControlWrapPanel, caption, TextBoxDictionary.General, LabelDictionary.PopUpBaseCompactWithoutMargin);
            txtboxMaxTableDevices.Text = value.ToString();
            txtboxMaxTableDevices.IsReadOnly = true;
        }

        /// <summary>
        /// Starts the update console with elevation (Verb runas through the shell), on the drive
        /// given by the first character of ClientBasePath. A failure, such as a declined elevation
        /// prompt, is only logged.
        /// </summary>
        private void onUpdate(object sender, EventArgs e)
        {
            try
            {
                // Trim then first character: a base path starting with "D" gives "D". An empty
                // path makes Substring throw, which ends in the catch.
                string baseClientPath = GlobalProperty.Instance().ClientBasePath.Trim().Substring(0, 1);
                Process updateProcess = new Process() { StartInfo = { FileName = $"{baseClientPath}:\\Nerp\\NerpUpdateConsole\\UpdateConsole.exe", UseShellExecute = true, Verb = "runas" } };
                updateProcess.Start();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void onRemoteSupport(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Main menu first, then the logout menu with About.
        /// </summary>
        private void addTreeItems()
        {
            addTreeItemsMainMenu();
            addTreeViewItemsMenuLogout();
        }

        private void clearHomePanel()
        {
            ContentGridPanel.Children.Clear();
        }

        /// <summary>
        /// Adds the menu entries allowed by the token; each entry's Selected event builds its page.
        /// UserLevel is compared by order: View unlocks General and Items. All adds Management,
        /// Import and Configuration, and, with the backend license, Customers and Suppliers.
        /// Restaurant depends only on the license, not on the user level.
        /// </summary>
        private void addTreeItemsMainMenu()
        {
            if (GlobalProperty.Instance().Token.User.UserLevel >= UserLevel.View)
            {
                AddTreeViewItemHome(this.treeMenu, NerpLabels._Labels.Labels.General, NerpLabels._Labels.Labels.General_Img).Selected += createGeneral;
                AddTreeViewItemHome(this.treeMenu, NerpLabels._Labels.Labels.Items, NerpLabels._Labels.Labels.Items_Img).Selected += createItems;
                if (GlobalProperty.Instance().Token.User.UserLevel >= UserLevel.All && GlobalProperty.Instance().Token.License.HasBackend())
                {
                    AddTreeViewItemHome(this.treeMenu, NerpLabels._Labels.Labels.Customers, NerpLabels._Labels.Labels.Customers_Img).Selected += createCustomers;
                }
                if (GlobalProperty.Instance().Token.User.UserLevel >= UserLevel.All && GlobalProperty.Instance().Token.License.HasBackend())
                {
                    AddTreeViewItemHome(this.treeMenu, NerpLabels._Labels.Labels.Suppliers, NerpLabels._Labels.Labels.Suppliers_Img).Selected += createSuppliers;
                }

                if (GlobalProperty.Instance().Token.User.UserLevel >= UserLevel.All)
                {
                    AddTreeViewItemHome(this.treeMenu, NerpLabels._Labels.Labels.Management, NerpLabels._Labels.Labels.Management_Img).Selected += createManagement;
                    AddTreeViewItemHome(this.treeMenu, NerpLabels._Labels.Labels.Import, NerpLabels._Labels.Labels.Import_Img).Selected += createImport;
                }
            }
            if (GlobalProperty.Instance().Token.License.HasRestaurant())
            {
                AddTreeViewItemHome(this.treeMenu, NerpLabels._Labels.Labels.Restaurant, NerpLabels._Labels.Labels.RestaurantTableService_Img).Selected += createRestaurant;
            }
            if (GlobalProperty.Instance().Token.User.UserLevel >= UserLevel.All)
            {
                AddTreeViewItemHome(this.treeMenu, NerpLabels._Labels.Labels.Configuration, NerpLabels._Labels.Labels.Configuration_Img).Selected += createConfiguration;
            }
        }

        /// <summary>
        /// The only logout-menu entry is About, open to every user.
        /// </summary>
        private void addTreeViewItemsMenuLogout()
        {
            AddTreeViewItemHomeLogOut(this.treeMenuLogout, NerpLabels._Labels.Labels.About, NerpLabels._Labels.Labels.Info_Img).Selected += createAbout;
        }

        #endregion
    }
}
