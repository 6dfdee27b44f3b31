/*
 * Splits a restaurant order's bill into shares that are each collected on their own, by equal
 * parts, by a free amount or by chosen order lines. AfterLoad sums the non-deleted lines into the
 * bill total and reloads payments already recorded for the order as paid shares. The split buttons
 * then append unpaid shares to the shared _quotas list, and renderQuotas redraws every card and
 * the summary after each change. Collecting a share checks its payment methods and prints against
 * the bill's lines by amount or against the share's own lines. Row shares first split partly
 * chosen lines and sync them with the service. The payment is then recorded through the service
 * and the share is marked paid. closeBill closes the order and turns any residual over one cent
 * into a discount once the user confirms.
 */
using CR_ClientManagerService;
using Client.Services;
using Common.Enum;
using Common.GlobalProperties;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceHelper;
using Common.Service.ServiceModel.Restaurant.Request;
using CynerenLabels._Labels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VirtualKeyboard.Wpf;
using VirtualKeyboard.Wpf.Types;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;

namespace Client.Modules._RestaurantOrder
{
    /// <summary>
    /// Divisione del conto per quote (DC15): per parti, per righe o per importo; ogni quota
    /// si incassa con i propri metodi di pagamento.
    /// </summary>
    public partial class TableSplitPaymentPage : PageAncestralFullGrid
    {
        /// <summary>
        /// One share of the bill, either reloaded as already paid or created on this page as
        /// unpaid; the payment fields hold null rather than zero when a method is not used (see
        /// nullIfZero).
        /// </summary>
        private sealed class Quota
        {
            /// <summary>
            /// The amount the share must cover; the methods on this page that create or edit it
            /// round it to two decimals, while reloaded shares keep the stored value.
            /// </summary>
            public double Amount { get; set; }
            public SplitType SplitType { get; set; }
            public double? PaymentCash { get; set; }
            public double? PaymentPos { get; set; }
            public double? PaymentTicket { get; set; }
            public double? PaymentCoupon { get; set; }
            public double? PaymentFidelity { get; set; }
            public double? PaymentBankCheck { get; set; }
            public double? Credits { get; set; }
            /// <summary>
            /// Set by collectQuota to Assigned minus Amount when that is positive, otherwise null.
            /// </summary>
            public double? CashChange { get; set; }
            /// <summary>
            /// Filled from the printer's out parameter; it stays null when the split type is
            /// neither Parts nor ByRows, because no print branch runs then.
            /// </summary>
            public string TicketNo { get; set; }
            /// <summary>
            /// Once true, the card hides delete and collect and disables editing, the share counts
            /// as collected in the summary, and backToOrder is blocked.
            /// </summary>
            public bool Paid { get; set; }

            // quota a righe (DC17): quantità scelte per riga e, dopo lo scorporo, le righe-quota
            public Dictionary<long, double> RowQuantities { get; set; } = new Dictionary<long, double> { };
            /// <summary>
            /// Filled by materializeQuotaRows with the IDs of the order lines the share pays for,
            /// and sent in the payment request; it stays empty for Parts shares.
            /// </summary>
            public long[] RowIds { get; set; } = Array.Empty<long>();
            /// <summary>
            /// Text shown under the card header for row shares; reloaded shares leave it empty, so
            /// no covered-rows line is drawn for them.
            /// </summary>
            public string RowsDescription { get; set; } = string.Empty;

            /// <summary>
            /// Sum of all payment methods with null counted as zero, cash included, so it can
            /// exceed Amount; for example Amount 30 with Cash 50 gives 50 and a change of 20.
            /// </summary>
            public double Assigned
            {
                get
                {
                    return PaymentCash.GetValueOrDefault() + PaymentPos.GetValueOrDefault()
                        + PaymentTicket.GetValueOrDefault() + PaymentCoupon.GetValueOrDefault()
                        + PaymentFidelity.GetValueOrDefault() + PaymentBankCheck.GetValueOrDefault()
                        + Credits.GetValueOrDefault();
                }
            }
        }

        private readonly ClientManagerService _client;
        private readonly Service _service;
        private readonly DocumentsModel _currModel;
        private readonly RestaurantTableModel _table;
        private readonly double _coverCharge;
        /// <summary>
        /// Holds paid and unpaid shares in creation order; a card's number is its index plus one,
        /// so deleting a share renumbers the ones after it.
        /// </summary>
        private readonly List<Quota> _quotas = new List<Quota>();

        private StackPanel _panelQuotas;
        private TextBlock _txtTable;
        private TextBlock _txtBillTotal;
        private TextBlock _txtCollected;
        private TextBlock _txtRest;
        /// <summary>
        /// Computed once in AfterLoad and never recomputed on this page, even when
        /// materializeQuotaRows rewrites the order lines.
        /// </summary>
        private double _billTotal;

        public TableSplitPaymentPage(string namePage, ClientManagerService client, Service service,
            DocumentsModel order, RestaurantTableModel table, double coverCharge)
            : base(Labels.SplitPayment, Labels.RestaurantTableService_Img, namePage)
        {
            InitializeComponent();

            _client = client;
            _service = service;
            _currModel = order;
            _table = table;
            _coverCharge = coverCharge;
        }

        /// <summary>
        /// The bill total must be set before renderQuotas runs, because updateSummary and
        /// currentRest both read it.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            _txtTable.Text = _table?.Table;
            // Deleted kitchen rows are excluded; for example lines of 10, 15 and a deleted 8 give
            // a total of 25.
            _billTotal = (_currModel.DocLinesModel ?? new List<DocumentLinesModel>())
                .Where(l => l.KitchenStatus != RestaurantOrderRowStatus.RowDeleted)
                .Sum(l => l.TotalLineVat);

            // quote di una divisione già avviata (es. rientrando dalla gestione comanda):
            // la somma residua va subito rispettata quando si aggiungono altre quote
            foreach (var rp in _service.GetRestaurantOrderPayments(new RestaurantOrderPaymentsFilter(_currModel.ID) { All = true }) ?? Array.Empty<RestaurantOrderPaymentModel>())
            {
                // Reloaded shares carry no RowQuantities, so availableQuantity does not count
                // them, but their Amount is subtracted in both currentRest and the summary.
                _quotas.Add(new Quota
                {
                    Amount = rp.Amount,
                    SplitType = rp.SplitType,
                    Paid = true,
                    PaymentCash = rp.PaymentCash,
                    PaymentPos = rp.PaymentPos,
                    PaymentTicket = rp.PaymentTicket,
                    PaymentCoupon = rp.PaymentCoupon,
                    PaymentFidelity = rp.PaymentFidelity,
                    PaymentBankCheck = rp.PaymentBankCheck,
                    Credits = rp.Credits,
                    CashChange = rp.CashChange,
                });
            }

            renderQuotas();
        }

        #region UI

        /// <summary>
        /// The page places its actions inside the grid, so the toolbar gets no buttons.
        /// </summary>
        protected override void createButton(WrapPanel wrapPanel)
        {
        }

        /// <summary>
        /// The left star column holds the split buttons in the top row and the share list below
        /// them; the fixed 440 column holds the summary, which spans both rows.
        /// </summary>
        protected override void createFullGrid(DockPanel dockPanel)
        {
            var outer = dockPanel.AddGrid();
            outer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            outer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(440) });
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            outer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            createSplitActions(outer);
            createQuotasList(outer);
            createSummary(outer);
        }

        private void createSplitActions(Grid outer)
        {
            var wrapPanel = outer.AddWrapPanel();
            wrapPanel.Margin = new Thickness(6, 6, 6, 0);
            Grid.SetRow(wrapPanel, 0);
            Grid.SetColumn(wrapPanel, 0);

            // AfterLoad writes the table name here, so this block must exist before AfterLoad
            // runs.
            _txtTable = wrapPanel.AddTextBlock("");
            _txtTable.FontSize = 22;
            _txtTable.Margin = new Thickness(0, 0, 20, 0);
            _txtTable.VerticalAlignment = VerticalAlignment.Center;

            var btnParts = new Button { Content = Labels.SplitInParts, Style = CiD.GetStyle("ButtonInlineValue") };
            // Each split handler awaits the numeric keyboard or the popup, and then redraws
            // through renderQuotas.
            btnParts.Click += async (s, e) => await addQuotasByParts();
            btnParts.AddChild(wrapPanel, false);

            var btnRows = new Button { Content = Labels.SplitByRows, Style = CiD.GetStyle("ButtonInlineValue") };
            btnRows.Click += async (s, e) => await addQuotaByRows();
            btnRows.AddChild(wrapPanel, false);

            var btnAmount = new Button { Content = Labels.SplitByAmount, Style = CiD.GetStyle("ButtonInlineValue") };
            btnAmount.Click += async (s, e) => await addQuotaByAmount();
            btnAmount.AddChild(wrapPanel, false);
        }

        private void createQuotasList(Grid outer)
        {
            var scrollViewer = outer.AddScrollView();
            scrollViewer.Margin = new Thickness(6);
            Grid.SetRow(scrollViewer, 1);
            Grid.SetColumn(scrollViewer, 0);

            // renderQuotas clears and refills this panel on every redraw.
            _panelQuotas = scrollViewer.AddStackPanel();
        }

        private void createSummary(Grid outer)
        {
            var border = outer.AddBorder();
            Grid.SetRow(border, 0);
            Grid.SetRowSpan(border, 2);
            Grid.SetColumn(border, 1);

            var panel = border.AddStackPanel();
            panel.Margin = new Thickness(10);

            // These three value blocks are kept in fields so that updateSummary can rewrite them
            // after each change.
            _txtBillTotal = addSummaryRow(panel, Labels.Total, 24);
            _txtCollected = addSummaryRow(panel, Labels.Collected, 20);
            _txtRest = addSummaryRow(panel, Labels.Residual, 28);

            var btnWhole = new Button { Content = Labels.CollectWholeRest, Style = CiD.GetStyle("ButtonInlineValue"), Margin = new Thickness(0, 18, 0, 0) };
            // Replaces every unpaid share with a single share for the whole residual and collects
            // it at once.
            btnWhole.Click += async (s, e) => await collectWholeRest();
            btnWhole.AddChild(panel, false);

            var btnClose = new Button { Content = Labels.Close, Style = CiD.GetStyle("ButtonInlineValue"), Margin = new Thickness(0, 6, 0, 0) };
            btnClose.Click += (s, e) => closeBill();
            btnClose.AddChild(panel, false);

            var btnBack = new Button { Content = Labels.BackToOrder, Style = CiD.GetStyle("ButtonInlineValue"), Margin = new Thickness(0, 24, 0, 0) };
            btnBack.Click += (s, e) => backToOrder();
            btnBack.AddChild(panel, false);
        }

        /// <summary>
        /// (DC17) Returning to the order is blocked once a quota has actually been collected.
        /// </summary>
        private void backToOrder()
        {
            if (_quotas.Any(q => q.Paid))
            {
                new PopUp(TypePopUp.Information, Labels.CannotGoBackAfterPayment, this).ShowEx();
                return;
            }

            // With a table, the order page is reopened on the document reloaded from the service,
            // falling back to the in-memory model; the window key is built from the table ID.
            if (_table != null)
            {
                var freshOrder = _service.GetDocument(_currModel.ID, true)?.DocumentModel ?? _currModel;
                ShowWindows(typeof(TableOrderPage), $"TableOrder_{_table.ID}", _client, _service, freshOrder, _table);
            }

            // The split page closes whether or not an order page was opened.
            Close();
        }

        /// <summary>
        /// Builds a caption docked left and a right-aligned value that fills the rest of the row;
        /// it returns the value block so the caller can update it later.
        /// </summary>
        private TextBlock addSummaryRow(StackPanel parent, string caption, double valueFontSize)
        {
            var row = parent.AddDockPanel();
            row.Margin = new Thickness(0, 6, 0, 6);

            var captionTxt = row.AddTextBlock(caption, VisualApplicationFramework.Controls.CustomControl.TextBlockCust.Left_Small);
            captionTxt.VerticalAlignment = VerticalAlignment.Center;
            DockPanel.SetDock(captionTxt, Dock.Left);

            var valueTxt = row.AddTextBlock(formatCurrency(0));
            valueTxt.FontSize = valueFontSize;
            valueTxt.HorizontalAlignment = HorizontalAlignment.Right;
            return valueTxt;
        }

        #endregion

        #region Creazione quote

        /// <summary>
        /// Splits only what no share has claimed yet, because currentRest subtracts unpaid shares
        /// as well as paid ones.
        /// </summary>
        private async Task addQuotasByParts()
        {
            var input = await VKeyboard.OpenAsync(KeyboardType.Numeric, "2");
            // Empty input, non-integer input or fewer than two parts adds nothing.
            if (string.IsNullOrEmpty(input) || !int.TryParse(input, out int parts) || parts < 2)
                return;

            double rest = currentRest();
            // With nothing left to split, no shares are added.
            if (rest <= 0) return;

            // la prima quota raccoglie il centesimo di arrotondamento
            double baseAmount = Math.Floor(rest / parts * 100) / 100;
            double remainder = Math.Round(rest - (baseAmount * parts), 2);

            for (int i = 0; i < parts; i++)
                _quotas.Add(new Quota { Amount = Math.Round(baseAmount + (i == 0 ? remainder : 0), 2), SplitType = SplitType.Parts });

            renderQuotas();
        }

        /// <summary>
        /// Proposes the current rest as the default but does not cap the amount at it; the share is
        /// typed Parts, so it is printed by amount.
        /// </summary>
        private async Task addQuotaByAmount()
        {
            double rest = currentRest();
            string input = await VKeyboard.OpenAsync(KeyboardType.Numeric, rest.ToString("0.00"));
            if (string.IsNullOrEmpty(input)) return;

            // Parses with the current culture first and tries the invariant culture only when that
            // fails.
            if (!double.TryParse(input, NumberStyles.Any, CultureInfo.CurrentCulture, out double amount)
                && !double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out amount))
                return;

            // Zero or negative amounts are ignored.
            if (amount <= 0) return;

            _quotas.Add(new Quota { Amount = Math.Round(amount, 2), SplitType = SplitType.Parts });
            renderQuotas();
            // The method does no real awaiting after the keyboard, so it completes synchronously
            // from here.
            await Task.CompletedTask;
        }

        /// <summary>(DC17) Quantity still free for splitting: quotas, paid or not, already claim part of it.</summary>
        private double availableQuantity(DocumentLinesModel line)
        {
            // Paid shares keep claiming their rows, because a payment recorded here does not set
            // the local rows' SplitPaymentId. Rows covered by a payment stored before the page
            // opened are excluded by the caller through SplitPaymentId.
            double claimed = _quotas
                .Sum(q => q.RowQuantities.TryGetValue(line.ID, out double qty) ? qty : 0);

            return Math.Round(line.Quantity - claimed, 2);
        }

        /// <summary>
        /// Builds a modal popup with one row per eligible line, collects the chosen quantities in a
        /// local dictionary and, on confirm, adds one ByRows share priced from those quantities.
        /// </summary>
        private Task addQuotaByRows()
        {
            // Only lines not yet tied to a split payment, not deleted and with free quantity can
            // be chosen.
            var orderLines = (_currModel.DocLinesModel ?? new List<DocumentLinesModel>())
                .Where(l => l.SplitPaymentId == null && l.KitchenStatus != RestaurantOrderRowStatus.RowDeleted && availableQuantity(l) > 0)
                .ToArray();

            // With no eligible line, no popup is shown.
            if (orderLines.Length == 0)
                return Task.CompletedTask;

            // quantità scelta per riga (ID della riga ordine -> unità)
            var chosen = new Dictionary<long, double>();

            var popUp = new PopUp(TypePopUp.Confirmation, Labels.SelectRowsForQuota, this);
            var scrollViewer = popUp.ControlWrapPanel.AddScrollView();
            scrollViewer.Height = 340;
            scrollViewer.MinWidth = 560;
            var stackRows = scrollViewer.AddStackPanel();

            // Each iteration's captured line and available quantity are closed over by that row's
            // own button handlers.
            foreach (var captured in orderLines)
            {
                // Computed once when the popup is built, so it is the cap for both buttons of this
                // row.
                double available = availableQuantity(captured);
                // The unit price is derived from the line total, with zero when the quantity is
                // zero; for example 3 units totalling 12 give 4.
                double unitPrice = captured.Quantity > 0 ? captured.TotalLineVat / captured.Quantity : 0;

                var rowPanel = stackRows.AddDockPanel();
                rowPanel.Margin = new Thickness(0, 1, 0, 1);

                var btnQty = new Button
                {
                    MinWidth = 96,
                    Style = CiD.GetStyle("ButtonInlineValueCompact"),
                };
                DockPanel.SetDock(btnQty, Dock.Right);
                btnQty.AddChild(rowPanel, false);

                var btnName = new Button
                {
                    Content = $"{captured.Description}   ({available:0.##} × {formatCurrency(unitPrice)})",
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    Style = CiD.GetStyle("ButtonInlineValueCompact"),
                };
                btnName.AddChild(rowPanel, false);

                // A row is green only while a quantity above zero is chosen; otherwise it falls
                // back to the ButtonHome resource.
                void refresh()
                {
                    chosen.TryGetValue(captured.ID, out double qty);
                    btnQty.Content = qty > 0 ? "× " + qty.ToString("0.##") : "—";
                    btnName.Background = qty > 0
                        ? new SolidColorBrush(Color.FromRgb(46, 125, 50))
                        : (Brush)Application.Current.TryFindResource("ButtonHome");
                }

                btnName.Click += (s, e) =>
                {
                    // senza quantità si prende tutta la rimanenza, con quantità si deseleziona
                    chosen.TryGetValue(captured.ID, out double qty);
                    // For example with 2 free units, a first tap chooses 2 and a second tap sets
                    // 0.
                    chosen[captured.ID] = qty > 0 ? 0 : available;
                    refresh();
                };

                btnQty.Click += async (s, e) =>
                {
                    // Proposes the quantity already chosen, or all that is free when nothing has
                    // been stored yet.
                    double current = chosen.TryGetValue(captured.ID, out double stored) ? stored : available;
                    string input = await VKeyboard.OpenAsync(KeyboardType.Numeric, current.ToString("0.##"));
                    if (string.IsNullOrEmpty(input)) return;

                    if (!double.TryParse(input, NumberStyles.Any, CultureInfo.CurrentCulture, out double qty)
                        && !double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out qty))
                        return;

                    // Rounds to two decimals and clamps the value between zero and available; with
                    // 2 free, an input of 5 becomes 2 and an input of -1 becomes 0.
                    chosen[captured.ID] = Math.Max(0, Math.Min(Math.Round(qty, 2), available));
                    refresh();
                };

                refresh();
            }

            popUp.ShowEx();
            // The dialog result is read right after ShowEx, so cancelling or closing the popup
            // adds no share.
            if (!popUp.DialogResult.GetValueOrDefault())
                return Task.CompletedTask;

            // Rows toggled back to zero stay in the dictionary and are dropped here.
            var selected = chosen.Where(c => c.Value > 0).ToDictionary(c => c.Key, c => c.Value);
            if (selected.Count == 0)
                return Task.CompletedTask;

            double amount = 0;
            var descriptions = new List<string>();
            foreach (var entry in selected)
            {
                // First cannot fail here, because every key in chosen comes from orderLines.
                var line = orderLines.First(l => l.ID == entry.Key);
                double unitPrice = line.Quantity > 0 ? line.TotalLineVat / line.Quantity : 0;
                // For example 2 units of a 3-unit line totalling 12 add 8 to the amount.
                amount += unitPrice * entry.Value;

                // quantità parziale esplicitata nella descrizione
                descriptions.Add(entry.Value < line.Quantity
                    ? $"{line.Description} ×{entry.Value:0.##}"
                    : line.Description);
            }

            // Storing the chosen quantities makes availableQuantity count them for every later
            // split, until the share is deleted.
            _quotas.Add(new Quota
            {
                Amount = Math.Round(amount, 2),
                SplitType = SplitType.ByRows,
                RowQuantities = selected,
                RowsDescription = string.Join(", ", descriptions),
            });
            renderQuotas();
            return Task.CompletedTask;
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Every change redraws all cards from scratch instead of updating one card.
        /// </summary>
        private void renderQuotas()
        {
            _panelQuotas.Children.Clear();

            // The placeholder appears only when the list is empty; the loop below then draws
            // nothing.
            if (_quotas.Count == 0)
            {
                var empty = _panelQuotas.AddTextBlock(Labels.NoQuotaDefined, VisualApplicationFramework.Controls.CustomControl.TextBlockCust.Left_Small);
                empty.Margin = new Thickness(10);
            }

            for (int i = 0; i < _quotas.Count; i++)
                buildQuotaCard(_quotas[i], i + 1);

            updateSummary();
        }

        /// <summary>
        /// Cards have a thick left border, green when paid and red when not, and three rows:
        /// header, covered lines, then the amount, methods and actions.
        /// </summary>
        private void buildQuotaCard(Quota quota, int index)
        {
            var card = _panelQuotas.AddBorder();
            card.BorderThickness = new Thickness(5, 0, 0, 0);
            card.BorderBrush = quota.Paid
                ? new SolidColorBrush(Color.FromRgb(46, 125, 50))
                : new SolidColorBrush(Color.FromRgb(211, 47, 47));

            var grid = card.AddGrid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());

            var labelRow = grid.AddTextBlock(string.Format(Labels.QuotaHeader, index), VisualApplicationFramework.Controls.CustomControl.TextBlockCust.Title);
            Grid.SetRow(labelRow, 0);

            // Only row shares created on this page have a description, because reloaded shares
            // leave it empty.
            if (quota.SplitType == SplitType.ByRows && quota.RowsDescription.Length > 0)
            {
                var coveredRows = grid.AddTextBlock(string.Format(Labels.LinesCovered, quota.RowsDescription), VisualApplicationFramework.Controls.CustomControl.TextBlockCust.Left_Small);
                coveredRows.TextWrapping = TextWrapping.Wrap;
                Grid.SetRow(coveredRows, 1);
            }

            var row = grid.AddDockPanel();
            row.Margin = new Thickness(0, 4, 0, 0);
            Grid.SetRow(row, 2);

            if (!quota.Paid)
            {
                // Right-docked children take the right edge in the order they are added, so delete
                // ends up at the far right with collect to its left.
                var btnDelete = row.AddButton(string.Empty, Labels.Delete_Img, ButtonCust.Right);
                // Removing the share frees its amount for currentRest and its row quantities for
                // availableQuantity.
                btnDelete.Click += (s, e) => { _quotas.Remove(quota); renderQuotas(); };
                DockPanel.SetDock(btnDelete, Dock.Right);

                var btnPay = new Button { Content = Labels.Collect, Style = CiD.GetStyle("ButtonInlineValueCompact") };
                btnPay.Click += (s, e) => collectQuota(quota);
                btnPay.AddChild(row, false);
                DockPanel.SetDock(btnPay, Dock.Right);
            }
            else
            {
                var paidTxt = row.AddTextBlock(Labels.Paid);
                paidTxt.Foreground = new SolidColorBrush(Color.FromRgb(46, 125, 50));
                paidTxt.VerticalAlignment = VerticalAlignment.Center;
                DockPanel.SetDock(paidTxt, Dock.Right);
            }

            // The amount and methods buttons stay visible on paid cards but are disabled.
            var btnAmount = new Button { Content = formatCurrency(quota.Amount), MinWidth = 110, IsEnabled = !quota.Paid, Style = CiD.GetStyle("ButtonInlineValueCompact") };
            btnAmount.Click += async (s, e) => await editQuotaAmount(quota);
            btnAmount.AddChild(row, false);
            DockPanel.SetDock(btnAmount, Dock.Left);

            var btnMethods = new Button { Content = describeMethods(quota), IsEnabled = !quota.Paid, Style = CiD.GetStyle("ButtonInlineValueCompact") };
            btnMethods.Click += async (s, e) => await editQuotaMethods(quota);
            btnMethods.AddChild(row, false);
            DockPanel.SetDock(btnMethods, Dock.Left);
        }

        /// <summary>
        /// Lists each method with a positive value, joined with plus signs.
        /// </summary>
        private string describeMethods(Quota quota)
        {
            var parts = new List<string>();
            if (quota.PaymentCash.GetValueOrDefault() > 0) parts.Add(Labels.PaymentCash + " " + formatCurrency(quota.PaymentCash.Value));
            if (quota.PaymentPos.GetValueOrDefault() > 0) parts.Add(Labels.PaymentPos + " " + formatCurrency(quota.PaymentPos.Value));
            if (quota.PaymentTicket.GetValueOrDefault() > 0) parts.Add(Labels.PaymentTicket + " " + formatCurrency(quota.PaymentTicket.Value));
            if (quota.PaymentCoupon.GetValueOrDefault() > 0) parts.Add(Labels.PaymentCoupon + " " + formatCurrency(quota.PaymentCoupon.Value));
            if (quota.PaymentFidelity.GetValueOrDefault() > 0) parts.Add(Labels.PaymentFidelity + " " + formatCurrency(quota.PaymentFidelity.Value));
            if (quota.PaymentBankCheck.GetValueOrDefault() > 0) parts.Add(Labels.PaymentBankCheck + " " + formatCurrency(quota.PaymentBankCheck.Value));
            if (quota.Credits.GetValueOrDefault() > 0) parts.Add(Labels.Credits + " " + formatCurrency(quota.Credits.Value));

            // With no method set, the button shows the generic caption, and any cash change is not
            // shown.
            if (parts.Count == 0) return Labels.PaymentMethods;
            if (quota.CashChange.GetValueOrDefault() > 0) parts.Add(Labels.CashChange + " " + formatCurrency(quota.CashChange.Value));

            return string.Join("  +  ", parts);
        }

        /// <summary>
        /// The collected and residual figures count only paid shares, and the residual is not
        /// clamped, so it goes negative if paid amounts exceed the bill.
        /// </summary>
        private void updateSummary()
        {
            _txtBillTotal.Text = formatCurrency(_billTotal);

            double collected = _quotas.Where(q => q.Paid).Sum(q => q.Amount);
            _txtCollected.Text = formatCurrency(collected);

            double rest = Math.Round(_billTotal - collected, 2);
            _txtRest.Text = formatCurrency(rest);
        }

        /// <summary>
        /// Counts every share, paid or not, and clamps at zero; for example a bill of 100 with 30
        /// paid and 50 unpaid gives 20, while the summary shows 70.
        /// </summary>
        private double currentRest()
        {
            double collected = _quotas.Sum(q => q.Amount);
            return Math.Round(Math.Max(0, _billTotal - collected), 2);
        }

        #endregion

        #region Edit quota

        /// <summary>
        /// Changes only the share's amount; a row share keeps its chosen quantities, and the
        /// mismatch is caught by the covered-total check in collectQuota.
        /// </summary>
        private async Task editQuotaAmount(Quota quota)
        {
            string input = await VKeyboard.OpenAsync(KeyboardType.Numeric, quota.Amount.ToString("0.00"));
            if (string.IsNullOrEmpty(input)) return;

            if (!double.TryParse(input, NumberStyles.Any, CultureInfo.CurrentCulture, out double amount)
                && !double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out amount))
                return;

            // Zero or negative amounts are ignored, so the amount stays positive.
            if (amount <= 0) return;

            quota.Amount = Math.Round(amount, 2);
            renderQuotas();
        }

        /// <summary>
        /// (DC16) Spreads the quota's amount over the payment methods; whatever exceeds
        /// the amount is shown as cash change.
        /// </summary>
        private Task editQuotaMethods(Quota quota)
        {
            var amounts = new Dictionary<string, double>
            {
                { "PaymentCash", quota.PaymentCash.GetValueOrDefault() },
                { "PaymentPos", quota.PaymentPos.GetValueOrDefault() },
                { "PaymentTicket", quota.PaymentTicket.GetValueOrDefault() },
                { "PaymentCoupon", quota.PaymentCoupon.GetValueOrDefault() },
                { "PaymentFidelity", quota.PaymentFidelity.GetValueOrDefault() },
                { "PaymentBankCheck", quota.PaymentBankCheck.GetValueOrDefault() },
                { "Credits", quota.Credits.GetValueOrDefault() },
            };

            var captions = new Dictionary<string, string>
            {
                { "PaymentCash", Labels.PaymentCash },
                { "PaymentPos", Labels.PaymentPos },
                { "PaymentTicket", Labels.PaymentTicket },
                { "PaymentCoupon", Labels.PaymentCoupon },
                { "PaymentFidelity", Labels.PaymentFidelity },
                { "PaymentBankCheck", Labels.PaymentBankCheck },
                { "Credits", Labels.Credits },
            };

            var popUp = new PopUp(TypePopUp.Confirmation, Labels.PaymentMethods, this);
            var stack = popUp.ControlWrapPanel.AddStackPanel();

            var txtToAssign = stack.AddTextBlock("", VisualApplicationFramework.Controls.CustomControl.TextBlockCust.Title);
            txtToAssign.Margin = new Thickness(0, 0, 0, 8);

            var buttons = new Dictionary<string, Button>();

            // For example with Amount 30, cash of 50 shows a change of 20, while cash of 10 shows
            // 20 still to assign.
            Action refresh = () =>
            {
                double assigned = amounts.Values.Sum();
                double residual = Math.Round(assigned - quota.Amount, 2);
                txtToAssign.Text = residual > 0
                    ? $"{Labels.CashChange}: {formatCurrency(residual)}"
                    : $"{Labels.AmountToAssign}: {formatCurrency(-residual)}";

                foreach (var entry in buttons)
                    entry.Value.Content = $"{captions[entry.Key]}   {formatCurrency(amounts[entry.Key])}";
            };

            foreach (var key in amounts.Keys.ToArray())
            {
                var button = new Button { MinWidth = 380, HorizontalContentAlignment = HorizontalAlignment.Left, Style = CiD.GetStyle("ButtonInlineValue") };
                button.Click += async (s, e) =>
                {
                    // si propone come default quanto manca ancora da assegnare
                    double residual = Math.Round(quota.Amount - amounts.Values.Sum() + amounts[key], 2);
                    string input = await VKeyboard.OpenAsync(KeyboardType.Numeric, Math.Max(0, residual).ToString("0.00"));
                    if (string.IsNullOrEmpty(input)) return;

                    if (!double.TryParse(input, NumberStyles.Any, CultureInfo.CurrentCulture, out double amount)
                        && !double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out amount))
                        return;

                    // Negative input is stored as zero.
                    amounts[key] = Math.Max(0, Math.Round(amount, 2));
                    refresh();
                };

                buttons[key] = button;
                button.AddChild(stack, false);
            }

            refresh();
            popUp.ShowEx();
            // Cancelling discards every value typed in the popup.
            if (!popUp.DialogResult.GetValueOrDefault()) return Task.CompletedTask;

            // Zeros are stored as null, which is how Assigned and describeMethods treat unused
            // methods.
            quota.PaymentCash = nullIfZero(amounts["PaymentCash"]);
            quota.PaymentPos = nullIfZero(amounts["PaymentPos"]);
            quota.PaymentTicket = nullIfZero(amounts["PaymentTicket"]);
            quota.PaymentCoupon = nullIfZero(amounts["PaymentCoupon"]);
            quota.PaymentFidelity = nullIfZero(amounts["PaymentFidelity"]);
            quota.PaymentBankCheck = nullIfZero(amounts["PaymentBankCheck"]);
            quota.Credits = nullIfZero(amounts["Credits"]);

            renderQuotas();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Negative values also become null, not only zero.
        /// </summary>
        private static double? nullIfZero(double value)
        {
            return value > 0 ? (double?)value : null;
        }

        #endregion

        #region Incasso

        /// <summary>
        /// (DC16) Prints the quota receipt, covering the rows itself when the quota
        /// was split by rows, stores the ticket number and records the payment.
        /// </summary>
        private void collectQuota(Quota quota)
        {
            if (quota.Assigned <= 0)
            {
                new PopUp(TypePopUp.Error, Labels.PaymentMethodsRequired, this).ShowEx();
                return;
            }

            // per un pagamento normale è il contante che raccoglie il versamento: è l'unico
            // metodo che può superare l'importo da incassare, il resto deve tornare tutto
            // nella quota e esplicitarsi come resto cassa
            if (quota.Assigned - quota.PaymentCash.GetValueOrDefault() - quota.Amount > 0.01)
            {
                new PopUp(TypePopUp.Error, Labels.OnlyCashCanExceed, this).ShowEx();
                return;
            }

            // For example Amount 30 with only 20 in cash leaves 10 unassigned, so it is refused.
            if (quota.Amount - quota.Assigned > 0.01)
            {
                new PopUp(TypePopUp.Error, Labels.QuotaNotFullyAssigned, this).ShowEx();
                return;
            }

            // For example Amount 30 with cash 50 gives a change of 20; an exact payment leaves
            // CashChange null.
            double cashChange = Math.Round(quota.Assigned - quota.Amount, 2);
            quota.CashChange = cashChange > 0 ? (double?)cashChange : null;

            var payment = new RestaurantFiscalPrinter.QuotaPayment
            {
                PaymentCash = quota.PaymentCash,
                PaymentPos = quota.PaymentPos,
                PaymentTicket = quota.PaymentTicket,
                PaymentCoupon = quota.PaymentCoupon,
                PaymentFidelity = quota.PaymentFidelity,
                PaymentBankCheck = quota.PaymentBankCheck,
                Credits = quota.Credits,
                CashChange = quota.CashChange,
            };

            // An equal-part or amount share is printed against the bill's lines for its amount
            // only.
            if (quota.SplitType == SplitType.Parts)
            {
                // Parts shares are printed against all order lines, including deleted ones, for
                // the share's amount only; the configuration flag is passed through for the order
                // recap.
                if (!RestaurantFiscalPrinter.PrintQuotaByAmount(Dispatcher, _currModel.DocLinesModel ?? new List<DocumentLinesModel>(),
                    quota.Amount, payment, ConfigurationSetup.Instance().PrintOrderRecapOnSplit,
                    out string ticketNo, out string printError))
                {
                    // A failed print returns before the payment is recorded, so the share stays
                    // unpaid with its CashChange already set.
                    new PopUp(TypePopUp.Error, printError ?? Labels.FiscalPrintFailed, this).ShowEx();
                    return;
                }

                quota.TicketNo = ticketNo;
            }
            else if (quota.SplitType == SplitType.ByRows)
            {
                // Splits any partly chosen lines and syncs them; on false, materializeQuotaRows
                // has already shown the reason.
                if (!materializeQuotaRows(quota))
                    return;

                // Reads the lines after materialization, so split lines appear here under the IDs
                // returned by the service.
                var lines = (_currModel.DocLinesModel ?? new List<DocumentLinesModel>()).Where(l => quota.RowIds.Contains(l.ID)).ToArray();

                // a questo punto l'importo della quota coincide per costruzione con le sue righe
                double covered = Math.Round(lines.Sum(l => l.TotalLineVat), 2);
                // Allows one cent of tolerance; an amount edited by hand after the rows were
                // chosen fails here.
                if (Math.Abs(covered - quota.Amount) > 0.01)
                {
                    new PopUp(TypePopUp.Error, string.Format(Labels.QuotaAmountDoesNotMatchLines, formatCurrency(quota.Amount), formatCurrency(covered)), this).ShowEx();
                    return;
                }

                if (!RestaurantFiscalPrinter.PrintQuota(Dispatcher, lines, payment,
                    out string ticketNo2, out string printError))
                {
                    new PopUp(TypePopUp.Error, printError ?? Labels.FiscalPrintFailed, this).ShowEx();
                    return;
                }

                quota.TicketNo = ticketNo2;
            }

            // RowIds is empty for Parts shares, so the service receives only the amount for them.
            var request = new SplitPaymentRequest(_currModel.ID, quota.SplitType)
            {
                RowIds = quota.RowIds,
                Amount = quota.Amount,
                PaymentCash = quota.PaymentCash,
                PaymentPos = quota.PaymentPos,
                PaymentTicket = quota.PaymentTicket,
                PaymentCoupon = quota.PaymentCoupon,
                PaymentFidelity = quota.PaymentFidelity,
                PaymentBankCheck = quota.PaymentBankCheck,
                Credits = quota.Credits,
                CashChange = quota.CashChange,
                TicketNo = quota.TicketNo,
                CreatedBy = GlobalProperty.Instance().Token?.User?.Username,
            };

            var response = _service.SplitPayment(request);
            // On failure the share stays unpaid and keeps its TicketNo, so it can be collected
            // again.
            if (response == null || !response.Result)
            {
                new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this).ShowEx();
                return;
            }

            // The share is marked paid only after the service accepts it, and the redraw updates
            // the collected total.
            quota.Paid = true;
            renderQuotas();
        }

        /// <summary>
        /// (DC17) Materialises a row-based quota: lines fully chosen become the quota's
        /// rows as they are, lines only partially chosen are split into two order lines,
        /// the chosen part getting a fresh line guid.
        /// </summary>
        private bool materializeQuotaRows(Quota quota)
        {
            // This snapshot is the baseline from which RestaurantOrderChanges.Build later computes
            // the change set sent to the service.
            var beforeSnapshot = RestaurantOrderChanges.Snapshot(_currModel);
            var lines = _currModel.DocLinesModel ?? new List<DocumentLinesModel>();
            var rowIds = new List<long>();
            var partialClones = new List<DocumentLinesModel>();
            var reducedLines = new List<DocumentLinesModel>();

            foreach (var entry in quota.RowQuantities)
            {
                var line = lines.FirstOrDefault(l => l.ID == entry.Key);
                // Chosen lines that are no longer in the model are skipped.
                if (line == null) continue;

                // A fully chosen line is paid as it is and needs no sync.
                if (entry.Value >= line.Quantity)
                {
                    rowIds.Add(line.ID);
                    continue;
                }

                // quantità parziale: la parte scelta diventa una nuova riga con lo stesso prezzo
                var clone = clonePartialLine(line, entry.Value);
                // For example a source line of 3 with 1 chosen is reduced to 2, and the clone
                // takes 1 at the same unit price.
                line.Quantity = Math.Round(line.Quantity - entry.Value, 2);
                recalcLine(line);

                // The clone has no ID of its own; after the sync it is found through its LineGuid.
                lines.Add(clone);
                partialClones.Add(clone);
                reducedLines.Add(line);
            }

            _currModel.DocLinesModel = lines;
            _currModel.TotalRow = lines.Count;
            // Each quantity is truncated to an integer before summing, so a line of 1.5 counts as
            // 1 item.
            _currModel.TotalItems = lines.Sum(l => (int)l.Quantity);
            _currModel.TotalNoVat = lines.Sum(l => l.TotalLineNoVat);
            _currModel.Total = lines.Sum(l => l.TotalLineVat);
            _currModel.DataChanged();

            // lo scorporo si riconcilia come qualsiasi modifica alla comanda, prima dello scontrino
            if (partialClones.Count > 0)
            {
                var changeSet = RestaurantOrderChanges.Build(beforeSnapshot, _currModel);
                var syncResponse = _service.SyncRestaurantOrderLines(new SyncRestaurantOrderLinesRequest(_currModel.ID, null, changeSet.Changes, GlobalProperty.Instance().Token?.User?.Username) { ForPayment = true });

                // Any failed or empty sync response counts as a refusal and leads to the undo
                // branch.
                var synced = syncResponse?.Result == true ? syncResponse.DocumentModel : null;
                if (synced?.DocLinesModel == null)
                {
                    // The service did not take the split, so it is undone here: each chosen part
                    // goes back to its source line, and collecting again splits the same lines once.
                    for (int i = 0; i < partialClones.Count; i++)
                    {
                        // The lists are filled in step, so the clone at index i belongs to the
                        // source line at index i; for example 2 + 1 restores the 3.
                        reducedLines[i].Quantity = Math.Round(reducedLines[i].Quantity + partialClones[i].Quantity, 2);
                        recalcLine(reducedLines[i]);
                        lines.Remove(partialClones[i]);
                    }
                    new PopUp(TypePopUp.Error, syncResponse?.Ex?.Message ?? Labels.AddOrUpdateError, this).ShowEx();
                    return false;
                }

                // From here the model holds the service's lines, which carry the IDs assigned to
                // the clones.
                _currModel.DocLinesModel = synced.DocLinesModel;

                // righe rifiutate: se ne mostrano i motivi e la quota non si incassa
                var rejected = syncResponse.Rejected ?? Array.Empty<string>();
                // Rejected changes stop the collection, but the model keeps the synced lines and
                // the share keeps its original row quantities.
                if (rejected.Length > 0)
                {
                    new PopUp(TypePopUp.Information, string.Join(Environment.NewLine, rejected), this).ShowEx();
                    renderQuotas();
                    return false;
                }

                // le righe scorporate si ritrovano per LineGuid
                var newGuids = new HashSet<string>(
                    partialClones
                        .Select(l => l.LineGuid)
                        .Where(g => !string.IsNullOrEmpty(g)));

                foreach (var cloned in synced.DocLinesModel.Where(l => l.LineGuid != null && newGuids.Contains(l.LineGuid)))
                    rowIds.Add(cloned.ID);
            }

            // Contains both the fully chosen lines and the clones matched by guid.
            quota.RowIds = rowIds.ToArray();
            // The share now claims its own rows in full, so collecting it again after a failed
            // print or record takes these rows as they are and splits nothing a second time.
            quota.RowQuantities = _currModel.DocLinesModel.Where(l => rowIds.Contains(l.ID)).ToDictionary(l => l.ID, l => l.Quantity);
            renderQuotas();
            // Returns false when no row was matched, for example when every chosen line had
            // disappeared, and collectQuota then stops.
            return quota.RowIds.Length > 0;
        }

        /// <summary>
        /// Copies price, VAT, kitchen state and timestamps but not the ID; the fresh LineGuid is
        /// the only way the synced clone can be found again.
        /// </summary>
        private DocumentLinesModel clonePartialLine(DocumentLinesModel source, double quantity)
        {
            var clone = new DocumentLinesModel
            {
                ItemId = source.ItemId,
                ItemCode = source.ItemCode,
                Description = source.Description,
                UM = source.UM,
                VatValue = source.VatValue,
                UnitPrice = source.UnitPrice,
                BaseUnitPrice = source.BaseUnitPrice,
                UnitIngredientsVariation = source.UnitIngredientsVariation,
                CourseNumber = source.CourseNumber,
                Info = source.Info,
                Ingredients = source.Ingredients,
                FormatId = source.FormatId,
                KitchenStatus = source.KitchenStatus,
                SentAt = source.SentAt,
                ReadyAt = source.ReadyAt,
                ServedAt = source.ServedAt,
                LineGuid = Guid.NewGuid().ToString(),
                Quantity = quantity,
            };
            // Totals are recomputed from quantity and unit price rather than taken from the source
            // line.
            recalcLine(clone);
            return clone;
        }

        /// <summary>
        /// Treats VatValue as a fraction; for example 2 units at 11 with VatValue 0.10 give 22 with
        /// VAT and 20 without it.
        /// </summary>
        private static void recalcLine(DocumentLinesModel line)
        {
            line.TotalLineVat = line.Quantity * line.UnitPrice;
            line.TotalLineNoVat = line.VatValue > 0 ? (line.TotalLineVat / (1 + line.VatValue)) : line.TotalLineVat;
            line.DataChanged();
        }

        /// <summary>
        /// (DC15) Le quote non ancora incassate lasciano il posto a un'unica quota pari
        /// al residuo, che viene subito incassata.
        /// </summary>
        private Task collectWholeRest()
        {
            // Only paid shares count here, because every unpaid share is removed on the next line.
            double rest = Math.Round(_billTotal - _quotas.Where(q => q.Paid).Sum(q => q.Amount), 2);
            if (rest <= 0) return Task.CompletedTask;

            // Removing the unpaid shares first also frees their row quantities before the eligible
            // rows are chosen.
            _quotas.RemoveAll(q => !q.Paid);

            // The replacement share takes every row not yet covered by a payment, in full, only
            // when those rows add up to the rest. Otherwise, or if there are none, it falls back
            // to printing by amount.
            var rows = (_currModel.DocLinesModel ?? new List<DocumentLinesModel>())
                .Where(l => l.SplitPaymentId == null && l.KitchenStatus != RestaurantOrderRowStatus.RowDeleted && availableQuantity(l) > 0)
                .ToArray();
            // For example rows totalling 45.00 against a rest of 45.00 become a ByRows share for
            // their full quantities, while rows of 45.00 against a rest of 40.00 give a Parts
            // share.
            var unpaid = Math.Abs(Math.Round(rows.Sum(l => l.TotalLineVat), 2) - rest) <= 0.01
                ? rows.ToDictionary(l => l.ID, l => l.Quantity)
                : new Dictionary<long, double>();

            var quota = new Quota
            {
                Amount = rest,
                SplitType = unpaid.Count > 0 ? SplitType.ByRows : SplitType.Parts,
                RowQuantities = unpaid,
            };
            _quotas.Add(quota);
            // The new share runs through all of collectQuota's checks; if any fails, it stays in
            // the list unpaid.
            collectQuota(quota);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The residual counts only paid shares; a residual over one cent needs confirmation and is
        /// sent as a discount.
        /// </summary>
        private void closeBill()
        {
            double collected = _quotas.Where(q => q.Paid).Sum(q => q.Amount);
            double rest = Math.Round(_billTotal - collected, 2);

            double discount = 0;
            if (rest > 0.01)
            {
                var confirm = new PopUp(TypePopUp.Confirmation, string.Format(Labels.ConfirmCloseWithDiscount, formatCurrency(rest)), this);
                confirm.ShowEx();
                if (!confirm.DialogResult.GetValueOrDefault()) return;

                // For example a bill of 100 with 90 collected closes with a discount of 10; a
                // residual of a cent or less closes with no discount.
                discount = rest;
            }

            var response = _service.CloseRestaurantOrder(_currModel.ID, discount, GlobalProperty.Instance().Token?.User?.Username);
            if (response == null || !response.Result)
            {
                new PopUp(TypePopUp.Error, response?.Ex?.Message ?? Labels.AddOrUpdateError, this).ShowEx();
                return;
            }

            // The page closes only when the service reports success; otherwise it stays open with
            // the error shown.
            Close();
        }

        #endregion

        #region Utility

        /// <summary>
        /// Zero uses a fixed pattern with the euro sign, while other values use the shared currency
        /// format.
        /// </summary>
        private static string formatCurrency(double value)
        {
            return value == 0 ? string.Format("{0:#,##0.00 €}", value) : string.Format(Common.StringFormat.LR_StringFormat.Currency, value);
        }

        #endregion

        protected override void OnDispose()
        {
            // Drops the reference to the share panel when the page is disposed.
            _panelQuotas = null;
        }

        protected override void OnFinalize()
        {
        }
    }
}
