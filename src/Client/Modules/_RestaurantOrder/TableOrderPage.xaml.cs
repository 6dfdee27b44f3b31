using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Client.Services;
using Common.Enum;
using Common.Model;
using CR_ClientManagerService;
using CynerenLabels._Labels;
using VisualApplicationFramework;

namespace Client.Modules._RestaurantOrder
{
    /// <summary>
    /// The order of a restaurant table, opened from the table service page and again from the
    /// split payment page: it shows the order's rows (without the deleted ones) and its total,
    /// and leads to the split payment of the bill.
    /// </summary>
    public partial class TableOrderPage : PageAncestralFullGrid
    {
        private readonly ClientManagerService _client;
        private readonly Service _service;
        private readonly DocumentsModel _order;
        private readonly RestaurantTableModel _table;

        public TableOrderPage(string namePage, ClientManagerService client, Service service, DocumentsModel order, RestaurantTableModel table)
            : base(Labels.RestaurantTable + " " + table?.Table, Labels.RestaurantTableService_Img, namePage)
        {
            InitializeComponent();
            _client = client;
            _service = service;
            _order = order;
            _table = table;
        }

        protected override void createButton(WrapPanel wrapPanel)
        {
            Button btnSplitPayment = CiD.AddButton(wrapPanel, Labels.SplitPayment, Labels.CashBarrier_Img);
            btnSplitPayment.Click += (s, e) => splitPayment();
        }

        protected override void createFullGrid(DockPanel dockPanel)
        {
            List<DocumentLinesModel> lines = (_order.DocLinesModel ?? new List<DocumentLinesModel>())
                .Where(l => l.KitchenStatus != RestaurantOrderRowStatus.RowDeleted)
                .ToList();

            TextBlock txtTotal = new TextBlock
            {
                Text = Labels.Total + " " + lines.Sum(l => l.TotalLineVat).ToString("0.00"),
                FontSize = 22,
                Margin = new Thickness(10),
            };
            DockPanel.SetDock(txtTotal, Dock.Bottom);
            dockPanel.Children.Add(txtTotal);

            StackPanel panelLines = new StackPanel { Margin = new Thickness(10) };
            foreach (DocumentLinesModel line in lines)
            {
                panelLines.Children.Add(new TextBlock
                {
                    Text = line.Quantity.ToString("0.##") + "x " + line.Description + "   " + line.TotalLineVat.ToString("0.00"),
                    FontSize = 18,
                    Margin = new Thickness(0, 2, 0, 2),
                });
            }
            dockPanel.Children.Add(new ScrollViewer { Content = panelLines });
        }

        /// <summary>
        /// Opens the split payment of this order (no cover charge, as the pending orders page
        /// opens it) and closes the order; the payment page opens the order again on its way back.
        /// </summary>
        private void splitPayment()
        {
            ShowWindows(typeof(TableSplitPaymentPage), $"TablePayment_{_order.ID}", _client, _service, _order, _table, 0.0);
            Close();
        }

        protected override void OnDispose()
        {
        }

        protected override void OnFinalize()
        {
        }
    }
}
