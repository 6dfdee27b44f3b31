/*
 * Shows open restaurant tickets that have no table as cards, oldest first. Each card has a button
 * that opens the payment page for that order. createFullGrid builds the scrolling panel and the
 * empty-state text once. loadOrders rebuilds the cards after load and on every Search click, and
 * collecting reloads the full document before opening payment.
 */
using Common.Enum;
using Common.Model.Filter;
using CR_ClientManagerService;
using _Labels = NerpLabels._Labels.Labels;
using System;
using System.Linq;
using VisualApplicationFramework;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework.Controls.CustomControl;

namespace Client.Modules._RestaurantOrder
{
    /// <summary>
    /// Interaction logic for RestaurantPendingOrders.xaml
    /// </summary>
    public partial class RestaurantPendingOrders : PageAncestralFullGrid
    {
        private Button _btnRefresh;
        private StackPanel _panelOrders;
        private TextBlock _txtEmpty;

        private Services.Service _service;
        private ClientManagerService _client;

        public RestaurantPendingOrders(string namePage, ClientManagerService client)
            : base(_Labels.RestaurantPendingOrders, _Labels.RestaurantTableService_Img, namePage)
        {
            InitializeComponent();
            _client = client;
            _service = new Services.Service(_client);
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            loadOrders();
        }

        protected override void createButton(WrapPanel wrapPanel)
        {
            _btnRefresh = CiD.AddButton(wrapPanel, _Labels.Search, _Labels.Search_Img, buttonDictionary: ButtonDictionary.LayoutButtonMain, imageDictionary: ImageDictionary.LayoutButtonMain);
            _btnRefresh.Click += (s, e) => loadOrders();
        }

        protected override void createFullGrid(DockPanel dockPanel)
        {
            ScrollViewer scrollView = CiD.AddScrollView(dockPanel);
            _panelOrders = CiD.AddStackPanel(scrollView);
            _panelOrders.Margin = new Thickness(10);

            _txtEmpty = CiD.AddTextBlock(_panelOrders, _Labels.NoPendingOrders, TextBlockDictionary.Label4);
            _txtEmpty.FontSize = 18;
            _txtEmpty.Margin = new Thickness(4, 20, 0, 0);
        }

        /// <summary>
        /// Clears every card but re-adds the empty-state text first, keeping it as the top child.
        /// It is shown only when nothing qualifies.
        /// </summary>
        private void loadOrders()
        {
            _panelOrders.Children.Clear();
            _panelOrders.Children.Add(_txtEmpty);
            _txtEmpty.Visibility = Visibility.Collapsed;

            // A null service response is treated as an empty list instead of an error.
            Common.Model.DocumentsModel[] orders = _service.GetDocuments(new DocumentsFilter(true, DocumentType.DocRestaurantTicket, false, true) { Closed = false })?.DocumentsModels ?? Array.Empty<Common.Model.DocumentsModel>();
            // Tickets on a table are dropped. For example, three open tickets with one on a table
            // give two cards, sorted by date.
            Common.Model.DocumentsModel[] pending = orders.Where(w => w.TableId == null).OrderBy(o => o.Date).ToArray();

            if (pending.Length == 0)
            {
                _txtEmpty.Visibility = Visibility.Visible;
                return;
            }

            foreach (Common.Model.DocumentsModel order in pending)
                buildOrderCard(order);
        }

        /// <summary>
        /// Builds one card: the collect button is docked right, and the rest holds the document
        /// code and a summary line of date, row count and total.
        /// </summary>
        private void buildOrderCard(Common.Model.DocumentsModel order)
        {
            Border border = CiD.AddBorder(_panelOrders, BorderDictionary.Main);
            DockPanel card = CiD.AddDockPanel(border);
            card.Margin = new Thickness(4);

            ButtonCust btnCollect = CiD.AddButton(card, _Labels.CollectOrder, _Labels.CashBarrier_Img, buttonDictionary: ButtonDictionary.LayoutButtonMain, imageDictionary: ImageDictionary.LayoutButtonMain);
            btnCollect.Height = 56;
            btnCollect.FontSize = 16;
            // Each button's handler captures its own order, so a click collects the card it sits
            // on.
            btnCollect.Click += (s, e) => collect(order);
            DockPanel.SetDock(btnCollect, Dock.Right);

            StackPanel stack = CiD.AddStackPanel(card);
            TextBlock txtCode = CiD.AddTextBlock(stack, order.DocumentCode, TextBlockDictionary.Label1);
            txtCode.FontSize = 22;
            // Counts only lines the kitchen has not marked Delivered. A missing line list counts
            // as 0.
            int rows = (order.DocLinesModel ?? new System.Collections.Generic.List<Common.Model.DocumentLinesModel>()).Count(l => l.KitchenStatus != RestaurantOrderRowStatus.Delivered);
            CiD.AddTextBlock(stack, string.Format("{0:dd/MM/yyyy HH:mm}   ·   {1}   ·   {2}", order.Date, string.Format(_Labels.OrderRowsCount, rows), formatCurrency(order.Total)), TextBlockDictionary.Label4);
        }

        /// <summary>
        /// Reloads the order by ID so the payment page gets the complete document. If the reload
        /// yields nothing, an error popup is shown and no window opens. The window name includes
        /// the order ID.
        /// </summary>
        private void collect(Common.Model.DocumentsModel order)
        {
            Common.Model.DocumentsModel? fullOrder = _service.GetDocument(order.ID)?.DocumentModel;
            if (fullOrder == null)
            {
                new PopUp(TypePopUp.Error, _Labels.GetInfoError, owner: this).ShowEx();
                return;
            }
            ShowWindows(typeof(TableSplitPaymentPage), $"TablePayment_{fullOrder.ID}", _client, _service, fullOrder, null, 0.0);
        }

        /// <summary>
        /// Zero uses a fixed euro pattern, for example 0 prints as 0.00 € with the current
        /// culture's separators. Any other value uses the shared currency format.
        /// </summary>
        private static string formatCurrency(double value)
        {
            return value == 0.0
                ? string.Format("{0:#,##0.00 €}", value)
                : string.Format(Common.StringFormat.LR_StringFormat.Currency, value);
        }

        #region Dispose
        /// <summary>
        /// Drops the reference to the card panel when the page is disposed.
        /// </summary>
        protected override void OnDispose()
        {
            _panelOrders = null;
        }

        protected override void OnFinalize()
        {
        }
        #endregion
    }
}
