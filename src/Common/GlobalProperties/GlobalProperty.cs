using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Common.Enum;
using Common.Model;

namespace Common.GlobalProperties
{
    /// <summary>
    /// The client's state shared by every window: the running application, the logged-in user and
    /// server, and the token the server granted at login.
    /// </summary>
    public class GlobalProperty
    {
        private static readonly Lazy<GlobalProperty> _instance = new Lazy<GlobalProperty>(() => new GlobalProperty());

        private Dictionary<string, Window> _openWindows;
        private Brush _stateActive;
        private Brush _stateOnError;
        private Brush _stateInactive;
        private Brush _lineNotConfirm;
        private Brush _lineConfirmNotClose;
        private Brush _lineConfirmedAndClose;
        private Brush _lineNotPaid;
        private Brush _lineReverted;
        private Brush _increasePrice;
        private Brush _itemActive;
        private Brush _itemInactive;
        private Brush _itemPromo;
        private Brush _marginTooTooLow;
        private Brush _marginTooLow;
        private Brush _marginWarning;
        private Brush _eventChecked;
        private Brush _eventUnChecked;

        private GlobalProperty()
        {
        }

        public static GlobalProperty Instance()
        {
            return _instance.Value;
        }

        public Application CurrentApplication { get; set; }

        public int ClientVersion { get; set; }

        /// <summary>
        /// The folder the client runs from.
        /// </summary>
        public string ClientBasePath { get; set; }

        /// <summary>
        /// The server as the user typed it at login, "ip:port".
        /// </summary>
        public string CurrServer { get; set; }

        /// <summary>
        /// The logged-in user's name, lowercased at login.
        /// </summary>
        public string User { get; set; }

        public string Password { get; set; }

        public TokenModel Token { get; set; }

        /// <summary>
        /// True when the token says the client is connected to a server client (the shop's
        /// server, not a till).
        /// </summary>
        public bool IsServerClient
        {
            get { return Token?.IsServerClient ?? false; }
        }

        /// <summary>
        /// Where the server takes its imports from, read from its configuration after login.
        /// </summary>
        public CeDiType CeDiType { get; set; }

        /// <summary>
        /// The home window, once it is open.
        /// </summary>
        public Window Home { get; set; }

        /// <summary>
        /// True while the connection to the server is lost.
        /// </summary>
        public bool ConnAlarm { get; set; }

        /// <summary>
        /// The background of the home page's events already read.
        /// </summary>
        public Brush EventChecked
        {
            get { return _eventChecked ?? (_eventChecked = Brushes.White); }
            set { _eventChecked = value; }
        }

        /// <summary>
        /// The background of the home page's events not read yet.
        /// </summary>
        public Brush EventUnChecked
        {
            get { return _eventUnChecked ?? (_eventUnChecked = Brushes.LightYellow); }
            set { _eventUnChecked = value; }
        }

        /// <summary>
        /// The windows open now, by the name they were opened under; a name opens one window.
        /// </summary>
        public Dictionary<string, Window> OpenWindows
        {
            get { return _openWindows ?? (_openWindows = new Dictionary<string, Window>()); }
        }

        /// <summary>
        /// The background of a list row whose device or server is working.
        /// </summary>
        public Brush StateActive
        {
            get { return _stateActive ?? (_stateActive = Brushes.LightGreen); }
        }

        /// <summary>
        /// The background of a list row whose device or server reported an error.
        /// </summary>
        public Brush StateOnError
        {
            get { return _stateOnError ?? (_stateOnError = Brushes.LightCoral); }
        }

        /// <summary>
        /// The background of a list row whose device or server is in neither state.
        /// </summary>
        public Brush StateInactive
        {
            get { return _stateInactive ?? (_stateInactive = Brushes.LightGray); }
        }

        /// <summary>
        /// The background of a document, payment or order row not confirmed yet.
        /// </summary>
        public Brush LineNotConfirm
        {
            get { return _lineNotConfirm ?? (_lineNotConfirm = Brushes.LightYellow); }
        }

        /// <summary>
        /// The background of a row confirmed but still open.
        /// </summary>
        public Brush LineConfirmNotClose
        {
            get { return _lineConfirmNotClose ?? (_lineConfirmNotClose = Brushes.LightSkyBlue); }
        }

        /// <summary>
        /// The background of a row confirmed and closed.
        /// </summary>
        public Brush LineConfirmedAndClose
        {
            get { return _lineConfirmedAndClose ?? (_lineConfirmedAndClose = Brushes.LightGreen); }
        }

        /// <summary>
        /// The background of a row not paid yet.
        /// </summary>
        public Brush LineNotPaid
        {
            get { return _lineNotPaid ?? (_lineNotPaid = Brushes.LightCoral); }
        }

        /// <summary>
        /// The background of a row reverted.
        /// </summary>
        public Brush LineReverted
        {
            get { return _lineReverted ?? (_lineReverted = Brushes.LightGray); }
        }

        /// <summary>
        /// The background of an imported item row whose price went up.
        /// </summary>
        public Brush IncreasePrice
        {
            get { return _increasePrice ?? (_increasePrice = Brushes.LightGreen); }
        }

        /// <summary>
        /// The background of an item row in use, with a margin of 20% or more.
        /// </summary>
        public Brush ItemActive
        {
            get { return _itemActive ?? (_itemActive = Brushes.White); }
        }

        /// <summary>
        /// The background of an item row not in use.
        /// </summary>
        public Brush ItemInactive
        {
            get { return _itemInactive ?? (_itemInactive = Brushes.LightGray); }
        }

        /// <summary>
        /// The background of an item row in a sell promotion.
        /// </summary>
        public Brush ItemPromo
        {
            get { return _itemPromo ?? (_itemPromo = Brushes.LightSkyBlue); }
        }

        /// <summary>
        /// The background of an item row with a margin under 5%.
        /// </summary>
        public Brush MarginTooTooLow
        {
            get { return _marginTooTooLow ?? (_marginTooTooLow = Brushes.LightCoral); }
        }

        /// <summary>
        /// The background of an item row with a margin from 5% to under 10%.
        /// </summary>
        public Brush MarginTooLow
        {
            get { return _marginTooLow ?? (_marginTooLow = Brushes.LightSalmon); }
        }

        /// <summary>
        /// The background of an item row with a margin from 10% to under 20%.
        /// </summary>
        public Brush MarginWarning
        {
            get { return _marginWarning ?? (_marginWarning = Brushes.LightYellow); }
        }

        /// <summary>
        /// The culture names the client offers as its default language.
        /// </summary>
        public List<string> Languages { get; } = new List<string> { "it-IT", "en-US" };
    }
}
