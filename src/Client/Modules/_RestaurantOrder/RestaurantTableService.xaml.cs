/*
 * Draws the tables and decorations of one restaurant hall on a WPF canvas and lets the user
 * select, drag, merge, hide and open tables through a side panel of actions. Each redraw reloads
 * the hall's tables and decorations from the service, rebuilds every visual and refreshes the
 * detail panel from the shared set of selected table IDs. Mouse and touch input both feed the same
 * drag state: movement past a small threshold counts as a drag and saves the new position, and
 * anything less counts as a tap that toggles selection or, when repeated quickly, opens the table.
 * Opening a table can prompt for covers, asks the service to open an order and then shows the
 * order page for that table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Modules._RestaurantOrder
{
    /// <summary>
    /// Logica di interazione per RestaurantTableService.xaml
    /// </summary>
    public partial class RestaurantTableService : VisualApplicationFramework.PageAncestralFullGrid
    {
        /// <summary>
        /// Tables of the current hall as loaded by the last renderCanvas call, including ones
        /// merged into another table; each redraw replaces it with fresh model instances.
        /// </summary>
        private Common.Model.RestaurantTableModel[] _tables = Array.Empty<Common.Model.RestaurantTableModel>();
        private Common.Model.RestaurantHallDecorationModel[] _decorations = Array.Empty<Common.Model.RestaurantHallDecorationModel>();
        /// <summary>
        /// IDs of the selected tables; they survive redraws, and handlers that switch hall, merge,
        /// reset or change hidden state clear them.
        /// </summary>
        private readonly HashSet<long> _selectedIds = new HashSet<long>();
        private System.Windows.Controls.ComboBox _cmbHall;
        private System.Windows.Controls.Button _btnRefresh;
        private System.Windows.Controls.Button _btnAddTable;
        private System.Windows.Controls.Canvas _canvas;
        private System.Windows.Controls.GroupBox _grpDetail;
        private System.Windows.Controls.TextBlock _txtSelectionSummary;
        private System.Windows.Controls.Button _btnOpenTable;
        private System.Windows.Controls.Button _btnRemoveForService;
        private System.Windows.Controls.Button _btnMergeTables;
        private System.Windows.Controls.Button _btnResetLayout;
        private Client.Services.Service _service;
        private CR_ClientManagerService.ClientManagerService _client;
        /// <summary>
        /// Element under a mouse drag, set on left button down and cleared on left button up; the
        /// mouse-move handler does nothing while it is null.
        /// </summary>
        private System.Windows.FrameworkElement? _draggingElement;
        private System.Windows.Point _dragStartPoint;
        /// <summary>
        /// Set once a mouse or touch gesture has moved more than DragThreshold; on release it
        /// decides between saving the position and treating the gesture as a tap.
        /// </summary>
        private bool _gestureMoved;
        /// <summary>
        /// Table and time of the last tap, compared by handleTableTap to spot a second tap on the
        /// same table within DoubleTapWindow.
        /// </summary>
        private long? _lastTapTableId;
        private DateTime _lastTapTime;
        private static readonly TimeSpan DoubleTapWindow = TimeSpan.FromMilliseconds(450);
        /// <summary>
        /// Movement in device-independent pixels that a gesture must exceed on either axis before
        /// it counts as a drag.
        /// </summary>
        private const double DragThreshold = 4.0;
        private const double DefaultTableSize = 80;
        /// <summary>
        /// The service wraps the given client, and both are passed on to the order page that
        /// openTable shows.
        /// </summary>
        public RestaurantTableService(string namePage, CR_ClientManagerService.ClientManagerService client) : base(CynerenLabels._Labels.Labels.RestaurantTableService, CynerenLabels._Labels.Labels.RestaurantTableService_Img, namePage)
        {
            InitializeComponent();
            this._client = client;
            this._service = new Client.Services.Service(this._client);
        }
        protected override void AfterLoad(object sender, System.EventArgs e)
        {
            // Halls are loaded only after the base load, since reloadHalls fills the hall combo
            // box.
            base.AfterLoad(sender, e);
            reloadHalls();
        }
        private void reloadHalls(long? selectHallId = null)
        {
            // Only enabled halls are listed; a null reply is treated as no halls.
            var halls = this._service.GetRestaurantHalls(new Common.Model.Filter.RestaurantHallsFilter() { Enabled = true }) ?? Array.Empty<Common.Model.RestaurantHallModel>();
            VisualApplicationFramework.CiD.AddSource(this._cmbHall, halls, "ID", "Hall");
            // With no halls there is no selection to change, so the canvas is drawn directly to
            // show an empty plan and reset the detail panel.
            if (halls.Length == 0)
            {
                renderCanvas();
                return;
            }
            // Picks the requested hall when it is in the list, otherwise the first one. When the
            // index changes, the SelectionChanged handler set up in createButton clears the
            // selection and redraws.
            var index = selectHallId.HasValue ? Array.FindIndex(halls, h => h.ID == selectHallId.Value) : -1;
            this._cmbHall.SelectedIndex = index >= 0 ? index : 0;
        }
        protected override void createButton(System.Windows.Controls.WrapPanel wrapPanel)
        {
            var stackPanel = VisualApplicationFramework.CiD.AddStackPanel(wrapPanel, VisualApplicationFramework.StackPanelDictionary.StackPanel10);
            stackPanel.Margin = new System.Windows.Thickness(0.0);
            var wrapPanelCmd = VisualApplicationFramework.CiD.AddWrapPanel(stackPanel, VisualApplicationFramework.WrapPanelDictionary.WrapPanel6);
            this._cmbHall = VisualApplicationFramework.CiD.AddComboBox(wrapPanelCmd, CynerenLabels._Labels.Labels.RestaurantHalls, VisualApplicationFramework.LabelDictionary.Label30, VisualApplicationFramework.ComboboxDictionary.Combobox0);
            // Selected IDs belong to the previous hall, so they are dropped before the new hall is
            // drawn.
            this._cmbHall.SelectionChanged += (s, e) => { this._selectedIds.Clear(); renderCanvas(); };
            this._btnRefresh = VisualApplicationFramework.CiD.AddButton(wrapPanelCmd, CynerenLabels._Labels.Labels.Search, CynerenLabels._Labels.Labels.Search_Img, VisualApplicationFramework.ButtonDictionary.Button6, VisualApplicationFramework.ImageDictionary.Image1, VisualApplicationFramework.LabelDictionary.Label3);
            this._btnRefresh.Click += (s, e) => { renderCanvas(); };
            this._btnAddTable = VisualApplicationFramework.CiD.AddButton(wrapPanelCmd, CynerenLabels._Labels.Labels.AddTable, CynerenLabels._Labels.Labels.RestaurantTableLayout_Img, VisualApplicationFramework.ButtonDictionary.Button7, VisualApplicationFramework.ImageDictionary.Image1, VisualApplicationFramework.LabelDictionary.Label3);
            this._btnAddTable.Click += this.btnAddTable_Click;
            this._btnResetLayout = VisualApplicationFramework.CiD.AddButton(wrapPanelCmd, CynerenLabels._Labels.Labels.ResetLayout, CynerenLabels._Labels.Labels.Delete_Img, VisualApplicationFramework.ButtonDictionary.Button6, VisualApplicationFramework.ImageDictionary.Image1, VisualApplicationFramework.LabelDictionary.Label3);
            this._btnResetLayout.Click += this.btnResetLayout_Click;
        }
        /// <summary>
        /// Splits the page into a stretching canvas column and a fixed 360 pixel detail column; the
        /// detail controls are created in the same call as the canvas.
        /// </summary>
        protected override void createFullGrid(System.Windows.Controls.DockPanel dockPanel)
        {
            var grid = new System.Windows.Controls.Grid();
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new System.Windows.GridLength(360) });
            VisualApplicationFramework.CiD.AddChild(grid, dockPanel);
            // A transparent background, unlike no background, makes empty canvas areas
            // hit-testable so clicks on them reach the handler below. ClipToBounds hides anything
            // drawn past the edges.
            this._canvas = new System.Windows.Controls.Canvas()
            {
                Background = System.Windows.Media.Brushes.Transparent,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                ClipToBounds = true
            };
            this._canvas.PreviewMouseMove += this.canvas_PreviewMouseMove;
            // This preview event tunnels through the canvas before any table sees it. Checking
            // OriginalSource clears the selection only for clicks on empty canvas, because clicks
            // on a table come from its shape.
            this._canvas.PreviewMouseLeftButtonDown += (s, e) =>
            {
                if (e.OriginalSource == this._canvas)
                {
                    this._selectedIds.Clear();
                    renderCanvas();
                }
            };
            System.Windows.Controls.Grid.SetColumn(this._canvas, 0);
            grid.Children.Add(this._canvas);
            this._grpDetail = VisualApplicationFramework.CiD.AddGroupBox(grid, CynerenLabels._Labels.Labels.TableDetail, VisualApplicationFramework.GroupBoxDictionary.GroupBox4);
            System.Windows.Controls.Grid.SetColumn(this._grpDetail, 1);
            createDetailPanel(this._grpDetail);
        }
        /// <summary>
        /// Builds the selection summary and the three action buttons; updateDetailPanel runs at the
        /// end so the buttons start disabled, since no table is selected yet.
        /// </summary>
        private void createDetailPanel(System.Windows.Controls.GroupBox groupBox)
        {
            var stackPanel = VisualApplicationFramework.CiD.AddStackPanel(groupBox, VisualApplicationFramework.StackPanelDictionary.StackPanel10);
            this._txtSelectionSummary = new System.Windows.Controls.TextBlock()
            {
                TextWrapping = System.Windows.TextWrapping.Wrap,
                Margin = new System.Windows.Thickness(10),
                FontSize = 16
            };
            stackPanel.Children.Add(this._txtSelectionSummary);
            this._btnOpenTable = bigActionButton(stackPanel, CynerenLabels._Labels.Labels.OpenTable, CynerenLabels._Labels.Labels.Zoom_Img);
            this._btnOpenTable.Click += this.btnOpenTable_Click;
            this._btnRemoveForService = bigActionButton(stackPanel, CynerenLabels._Labels.Labels.RemoveTableForService, CynerenLabels._Labels.Labels.Delete_Img);
            this._btnRemoveForService.Click += this.btnRemoveForService_Click;
            this._btnMergeTables = bigActionButton(stackPanel, CynerenLabels._Labels.Labels.MergeTables, CynerenLabels._Labels.Labels.Add_Img);
            this._btnMergeTables.Click += this.btnMergeTables_Click;
            updateDetailPanel();
        }
        /// <summary>
        /// Shared styling for the detail panel buttons: full width, 60 pixels high and a larger
        /// font.
        /// </summary>
        private System.Windows.Controls.Button bigActionButton(System.Windows.Controls.Panel parent, string text, byte[] img)
        {
            var button = VisualApplicationFramework.CiD.AddButton(parent, text, img, VisualApplicationFramework.ButtonDictionary.Button6, VisualApplicationFramework.ImageDictionary.Image1, VisualApplicationFramework.LabelDictionary.Label3);
            button.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            button.Margin = new System.Windows.Thickness(10, 6, 10, 6);
            button.Height = 60;
            button.FontSize = 16;
            return button;
        }
        /// <summary>
        /// Full redraw: clears the canvas, reloads tables and decorations for the selected hall,
        /// adds decorations first so tables are drawn above them, then refreshes the detail panel.
        /// </summary>
        private void renderCanvas()
        {
            // Also a no-op after OnDispose clears the canvas, and before createFullGrid has built
            // it.
            if (this._canvas == null)
            {
                return;
            }
            this._canvas.Children.Clear();
            // With no hall selected, or a selected value that is not a long, both lists become
            // empty and the canvas stays blank.
            var hallId = (this._cmbHall?.SelectedValue as long?);
            this._tables = hallId.HasValue
                ? (this._service.GetRestaurantTables(new Common.Model.Filter.RestaurantTablesFilter() { HallId = hallId.Value }) ?? Array.Empty<Common.Model.RestaurantTableModel>())
                : Array.Empty<Common.Model.RestaurantTableModel>();
            this._decorations = hallId.HasValue
                ? (this._service.GetRestaurantHallDecorations(new Common.Model.Filter.RestaurantHallDecorationsFilter() { HallId = hallId.Value }) ?? Array.Empty<Common.Model.RestaurantHallDecorationModel>())
                : Array.Empty<Common.Model.RestaurantHallDecorationModel>();
            foreach (var decoration in this._decorations)
            {
                var item = buildDecorationVisual(decoration);
                System.Windows.Controls.Canvas.SetLeft(item, decoration.PosX);
                System.Windows.Controls.Canvas.SetTop(item, decoration.PosY);
                this._canvas.Children.Add(item);
            }
            // Tables merged into another (MergedIntoTableId set) are not drawn; the table they
            // point to is, so a merge shows the merged table in place of its parts.
            foreach (var table in this._tables)
            {
                if (table.MergedIntoTableId.HasValue)
                {
                    continue;
                }
                var item = buildTableVisual(table);
                System.Windows.Controls.Canvas.SetLeft(item, table.PosX);
                System.Windows.Controls.Canvas.SetTop(item, table.PosY);
                this._canvas.Children.Add(item);
            }
            updateDetailPanel();
        }
        /// <summary>
        /// Decorations ignore hit testing, so clicks on them fall through to the canvas or tables
        /// beneath. A missing or zero size falls back to 30 by 30.
        /// </summary>
        private System.Windows.FrameworkElement buildDecorationVisual(Common.Model.RestaurantHallDecorationModel model)
        {
            var container = new System.Windows.Controls.Grid()
            {
                Width = model.Width > 0 ? model.Width : 30,
                Height = model.Height > 0 ? model.Height : 30,
                RenderTransformOrigin = new System.Windows.Point(0.5, 0.5),
                RenderTransform = new System.Windows.Media.RotateTransform(model.Rotation),
                IsHitTestVisible = false
            };
            // Only icon or signage decorations can be ellipses; every other type is drawn as a
            // rectangle whatever its Shape says.
            System.Windows.Shapes.Shape body = (model.Type == Common.Enum.RestaurantDecorationType.IconOrSignage && model.Shape == Common.Enum.TableShape.Ellipse)
                ? new System.Windows.Shapes.Ellipse()
                : new System.Windows.Shapes.Rectangle();
            // A stored hex colour wins; otherwise decorationColor picks a fixed colour by
            // decoration type.
            body.Fill = new System.Windows.Media.SolidColorBrush(hexToColor(model.FillColor) ?? decorationColor(model.Type));
            body.Stroke = new System.Windows.Media.SolidColorBrush(hexToColor(model.BorderColor) ?? System.Windows.Media.Colors.Black);
            body.StrokeThickness = 1.0;
            container.Children.Add(body);
            return container;
        }
        /// <summary>
        /// Builds one table: a grid holding a shape and a label, rotated about its centre and
        /// tagged with its model, which every input handler reads back from Tag.
        /// </summary>
        private System.Windows.FrameworkElement buildTableVisual(Common.Model.RestaurantTableModel model)
        {
            var container = new System.Windows.Controls.Grid()
            {
                Width = model.Width > 0 ? model.Width : DefaultTableSize,
                Height = model.Height > 0 ? model.Height : DefaultTableSize,
                RenderTransformOrigin = new System.Windows.Point(0.5, 0.5),
                RenderTransform = new System.Windows.Media.RotateTransform(model.Rotation),
                Tag = model,
                Opacity = model.HiddenForService ? 0.35 : 1.0,
                IsManipulationEnabled = true,
                Margin = new System.Windows.Thickness(5)
            };
            // Ellipse tables use an ellipse; all other shapes become a rectangle with rounded
            // corners.
            System.Windows.Shapes.Shape body = model.Shape == Common.Enum.TableShape.Ellipse
                ? new System.Windows.Shapes.Ellipse()
                : new System.Windows.Shapes.Rectangle() { RadiusX = 6, RadiusY = 6 };
            var isSelected = this._selectedIds.Contains(model.ID);
            var isMerged = model.MergedIntoTableId.HasValue;
            // A table with an open order always gets the fixed order colour; otherwise its stored
            // fill colour or a default.
            body.Fill = new System.Windows.Media.SolidColorBrush(model.OpenOrderId.HasValue
                ? System.Windows.Media.Color.FromRgb(0xD9, 0x7A, 0x5A)
                : hexToColor(model.FillColor) ?? System.Windows.Media.Color.FromRgb(0x9C, 0xC5, 0xA8));
            // Outline priority: selected, then merged, then temporary, then the stored border
            // colour, then a default. Thickness follows the same order.
            body.Stroke = new System.Windows.Media.SolidColorBrush(isSelected
                ? System.Windows.Media.Colors.Orange
                : isMerged
                    ? System.Windows.Media.Colors.MediumPurple
                    : (model.IsTemporary ? System.Windows.Media.Color.FromRgb(0x1A, 0x9E, 0x9E) : hexToColor(model.BorderColor) ?? System.Windows.Media.Color.FromRgb(0x18, 0x3C, 0x59)));
            body.StrokeThickness = isSelected ? 4 : (isMerged ? 3 : 1.5);
            // A hidden table gets the longer dash pattern even if it is also temporary; it is also
            // drawn at 0.35 opacity.
            if (model.HiddenForService)
            {
                body.StrokeDashArray = new System.Windows.Media.DoubleCollection(new[] { 4.0, 3.0 });
            }
            else if (model.IsTemporary)
            {
                body.StrokeDashArray = new System.Windows.Media.DoubleCollection(new[] { 2.0, 2.0 });
            }
            container.Children.Add(body);
            // The label is rotated by minus the table's rotation so the text stays upright, and it
            // ignores hit testing so presses reach the container.
            var label = new System.Windows.Controls.TextBlock()
            {
                Text = $"{model.Table}{Environment.NewLine}{CynerenLabels._Labels.Labels.Seats}: {model.Seats}",
                TextAlignment = System.Windows.TextAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                TextWrapping = System.Windows.TextWrapping.Wrap,
                FontSize = model.FontSize ?? 12,
                FontWeight = model.FontBold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.SemiBold,
                Foreground = new System.Windows.Media.SolidColorBrush(hexToColor(model.FontColor) ?? System.Windows.Media.Colors.Black),
                IsHitTestVisible = false,
                RenderTransformOrigin = new System.Windows.Point(0.5, 0.5),
                RenderTransform = new System.Windows.Media.RotateTransform(-model.Rotation)
            };
            container.Children.Add(label);
            // Setting the canvas as manipulation container makes touch translations arrive in
            // canvas coordinates, matching PosX and PosY.
            container.ManipulationStarting += (s, e) =>
            {
                e.ManipulationContainer = this._canvas;
                e.Handled = true;
            };
            container.ManipulationDelta += planItem_ManipulationDelta;
            container.ManipulationCompleted += planItem_ManipulationCompleted;
            container.PreviewMouseLeftButtonDown += planItem_PreviewMouseLeftButtonDown;
            container.PreviewMouseLeftButtonUp += planItem_PreviewMouseLeftButtonUp;
            return container;
        }
        /// <summary>
        /// Touch drag: adds each translation delta to the model, clamps the result inside the
        /// canvas and moves the element. The model keeps the position until ManipulationCompleted
        /// saves it.
        /// </summary>
        private void planItem_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            if (sender is not System.Windows.FrameworkElement element || element.Tag is not Common.Model.RestaurantTableModel model)
            {
                return;
            }
            model.PosX += e.DeltaManipulation.Translation.X;
            model.PosY += e.DeltaManipulation.Translation.Y;
            var clampedX = model.PosX;
            var clampedY = model.PosY;
            clampToCanvas(ref clampedX, ref clampedY, model.Width > 0 ? model.Width : DefaultTableSize, model.Height > 0 ? model.Height : DefaultTableSize, model.Rotation);
            model.PosX = clampedX;
            model.PosY = clampedY;
            System.Windows.Controls.Canvas.SetLeft(element, model.PosX);
            System.Windows.Controls.Canvas.SetTop(element, model.PosY);
            // The threshold uses the cumulative translation, so small jitters during a touch tap
            // do not turn it into a drag.
            if (!this._gestureMoved && (System.Math.Abs(e.CumulativeManipulation.Translation.X) > DragThreshold || System.Math.Abs(e.CumulativeManipulation.Translation.Y) > DragThreshold))
            {
                this._gestureMoved = true;
            }
            e.Handled = true;
        }
        /// <summary>
        /// End of a touch gesture: a gesture that moved saves the new position, anything else is
        /// handled as a tap. The moved flag is reset for the next gesture.
        /// </summary>
        private void planItem_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            if (sender is not System.Windows.FrameworkElement element || element.Tag is not Common.Model.RestaurantTableModel model)
            {
                return;
            }
            if (this._gestureMoved)
            {
                saveTablePosition(model);
            }
            else
            {
                handleTableTap(model);
            }
            this._gestureMoved = false;
            e.Handled = true;
        }
        /// <summary>
        /// A WPF double click selects only this table, redraws and opens it without starting a
        /// drag.
        /// </summary>
        private void planItem_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var element = (System.Windows.FrameworkElement)sender;
            if (e.ClickCount == 2 && element.Tag is Common.Model.RestaurantTableModel tableModel)
            {
                this._selectedIds.Clear();
                this._selectedIds.Add(tableModel.ID);
                renderCanvas();
                openTable(tableModel);
                e.Handled = true;
                return;
            }
            // Otherwise a drag candidate starts. Capturing the mouse keeps move and up events
            // coming to this element even when the pointer leaves it.
            this._draggingElement = element;
            this._dragStartPoint = e.GetPosition(this._canvas);
            this._gestureMoved = false;
            element.CaptureMouse();
            e.Handled = true;
        }
        /// <summary>
        /// Ignores releases on elements that did not start the current mouse drag.
        /// </summary>
        private void planItem_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var element = (System.Windows.FrameworkElement)sender;
            if (element != this._draggingElement)
            {
                return;
            }
            element.ReleaseMouseCapture();
            this._draggingElement = null;
            // A moved gesture saves the position; a press without movement counts as a tap, which
            // can toggle selection or complete a double tap.
            if (this._gestureMoved && element.Tag is Common.Model.RestaurantTableModel model)
            {
                saveTablePosition(model);
            }
            else if (element.Tag is Common.Model.RestaurantTableModel singleTableModel)
            {
                handleTableTap(singleTableModel);
            }
            this._gestureMoved = false;
            e.Handled = true;
        }
        /// <summary>
        /// Mouse drag runs on the canvas because the pointer can move faster than the table under
        /// it. It needs a drag in progress with the left button still down.
        /// </summary>
        private void canvas_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this._draggingElement == null || e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                return;
            }
            if (this._draggingElement.Tag is not Common.Model.RestaurantTableModel model)
            {
                return;
            }
            var point = e.GetPosition(this._canvas);
            // Offset from the last recorded point, not from the press point, because the start
            // point is moved forward after each step.
            var dx = point.X - this._dragStartPoint.X;
            var dy = point.Y - this._dragStartPoint.Y;
            if (!this._gestureMoved && (System.Math.Abs(dx) > DragThreshold || System.Math.Abs(dy) > DragThreshold))
            {
                this._gestureMoved = true;
            }
            // Until the threshold is crossed the table stays put, so a slightly shaky click still
            // counts as a tap.
            if (!this._gestureMoved)
            {
                return;
            }
            // Example: a table at 100,50 and a step of 3,-2 moves to 103,48, then clampToCanvas
            // keeps it inside the canvas.
            var newX = model.PosX + dx;
            var newY = model.PosY + dy;
            clampToCanvas(ref newX, ref newY, model.Width > 0 ? model.Width : DefaultTableSize, model.Height > 0 ? model.Height : DefaultTableSize, model.Rotation);
            model.PosX = newX;
            model.PosY = newY;
            System.Windows.Controls.Canvas.SetLeft(this._draggingElement, model.PosX);
            System.Windows.Controls.Canvas.SetTop(this._draggingElement, model.PosY);
            this._dragStartPoint = point;
        }
        /// <summary>
        /// Two taps on the same table less than 450 ms apart open it; any other tap toggles the
        /// table in or out of the selection, so several tables can be selected.
        /// </summary>
        private void handleTableTap(Common.Model.RestaurantTableModel model)
        {
            var now = DateTime.Now;
            var isDoubleTap = this._lastTapTableId == model.ID && (now - this._lastTapTime) < DoubleTapWindow;
            this._lastTapTableId = model.ID;
            this._lastTapTime = now;
            if (isDoubleTap)
            {
                // Clearing the last tapped table keeps a third quick tap from counting as another
                // double tap.
                this._lastTapTableId = null;
                // The first tap of a double tap has already toggled the selection, so it is reset
                // to just this table before opening.
                this._selectedIds.Clear();
                this._selectedIds.Add(model.ID);
                renderCanvas();
                openTable(model);
                return;
            }
            if (this._selectedIds.Contains(model.ID))
            {
                this._selectedIds.Remove(model.ID);
            }
            else
            {
                this._selectedIds.Add(model.ID);
            }
            renderCanvas();
        }
        /// <summary>
        /// Size of the box that holds a w by h rectangle rotated about its centre. Example: 80 by
        /// 40 at 90 degrees gives 40 by 80, and at 45 degrees about 84.85 by 84.85.
        /// </summary>
        private (double Width, double Height) rotatedBounds(double w, double h, double rotationDegrees)
        {
            var rad = rotationDegrees * System.Math.PI / 180.0;
            var c = System.Math.Abs(System.Math.Cos(rad));
            var s = System.Math.Abs(System.Math.Sin(rad));
            return (w * c + h * s, w * s + h * c);
        }
        /// <summary>
        /// Keeps a rotated item fully inside the canvas by clamping its centre, because the
        /// rotation happens about the centre while x and y are the unrotated top left corner.
        /// </summary>
        private void clampToCanvas(ref double x, ref double y, double w, double h, double rotationDegrees)
        {
            var (rw, rh) = rotatedBounds(w, h, rotationDegrees);
            // Example: w 80, h 40, rotation 90, canvas 500 by 300 gives centre limits 20 to 480
            // and 40 to 260; x of -50 puts centreX at -10, clamped to 20, so x becomes -20.
            var centerX = x + w / 2.0;
            var centerY = y + h / 2.0;
            var minCenterX = rw / 2.0;
            // Math.Max stops the upper limit from falling below the lower one when the item is
            // larger than the canvas, or before layout when ActualWidth is 0; the centre is then
            // pinned to the lower limit.
            var maxCenterX = System.Math.Max(minCenterX, this._canvas.ActualWidth - rw / 2.0);
            var minCenterY = rh / 2.0;
            var maxCenterY = System.Math.Max(minCenterY, this._canvas.ActualHeight - rh / 2.0);
            centerX = System.Math.Min(System.Math.Max(centerX, minCenterX), maxCenterX);
            centerY = System.Math.Min(System.Math.Max(centerY, minCenterY), maxCenterY);
            x = centerX - w / 2.0;
            y = centerY - h / 2.0;
        }
        /// <summary>
        /// Fallback fill per decoration type when no colour is stored; unlisted types are gray.
        /// </summary>
        private static System.Windows.Media.Color decorationColor(Common.Enum.RestaurantDecorationType type)
        {
            return type switch
            {
                Common.Enum.RestaurantDecorationType.Wall => System.Windows.Media.Color.FromRgb(0x6B, 0x5B, 0x4D),
                Common.Enum.RestaurantDecorationType.Plant => System.Windows.Media.Color.FromRgb(0xC9, 0xA6, 0x7A),
                Common.Enum.RestaurantDecorationType.IconOrSignage => System.Windows.Media.Color.FromRgb(0x7A, 0x9C, 0xB8),
                _ => System.Windows.Media.Colors.Gray
            };
        }
        /// <summary>
        /// Null or empty returns null so callers use their own default colour; other strings go to
        /// the WPF ColorConverter, which throws on text it cannot parse.
        /// </summary>
        private static System.Windows.Media.Color? hexToColor(string? hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return null;
            }
            return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(hex);
        }
        /// <summary>
        /// Sends the whole table model, with its updated PosX and PosY, to the service.
        /// </summary>
        private void saveTablePosition(Common.Model.RestaurantTableModel model)
        {
            this._service.AddOrUpdateRestaurantTable(model);
        }
        /// <summary>
        /// Summary lists the selected table names, or a prompt when nothing is selected. Open needs
        /// exactly one selected table, hide needs at least one and merge at least two.
        /// </summary>
        private void updateDetailPanel()
        {
            var selected = this._tables.Where(w => this._selectedIds.Contains(w.ID)).ToList();
            this._txtSelectionSummary.Text = selected.Count == 0
                ? CynerenLabels._Labels.Labels.SelectHall
                : string.Join(", ", selected.Select(s => s.Table));
            this._btnOpenTable.IsEnabled = selected.Count == 1;
            this._btnRemoveForService.IsEnabled = selected.Count > 0;
            this._btnMergeTables.IsEnabled = selected.Count >= 2;
        }
        private void btnOpenTable_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Open acts on the first selected table found in _tables; the button is enabled only
            // when exactly one is selected.
            var table = this._tables.FirstOrDefault(w => this._selectedIds.Contains(w.ID));
            if (table != null)
            {
                openTable(table);
            }
        }
        /// <summary>
        /// A table without an open order asks for covers first and stops if the prompt is
        /// cancelled; a table that has one keeps its seat count as covers.
        /// </summary>
        private void openTable(Common.Model.RestaurantTableModel table)
        {
            int? covers = table.Seats;
            if (table.OpenOrderId == null)
            {
                covers = askCovers(table.Seats);
                if (covers == null)
                {
                    return;
                }
            }
            // The user name comes from the global token and can be null when no token or user is
            // set.
            var username = Common.GlobalProperties.GlobalProperty.Instance().Token?.User?.Username;
            var response = this._service.OpenRestaurantTableOrder(table.ID, covers, username);
            // A null reply, a false Result or a missing order shows an error and opens nothing.
            if (response == null || !response.Result || response.Order == null)
            {
                new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Error, CynerenLabels._Labels.Labels.AddOrUpdateError, this, VisualApplicationFramework.TextBlockDictionary.TextBlock0, VisualApplicationFramework.LabelDictionary.Label11, VisualApplicationFramework.WindowsDictionary.Window1).ShowEx();
                return;
            }
            // The window key includes the table ID, one key per table.
            this.ShowWindows(typeof(TableOrderPage), $"TableOrder_{table.ID}", this._client, this._service, response.Order, table);
        }
        /// <summary>
        /// Returns the chosen covers, or null when the dialog is not confirmed. Example: a table
        /// with 0 seats starts at 1, since both the minimum and the default are at least 1.
        /// </summary>
        private int? askCovers(int defaultCovers)
        {
            var popup = new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Content, CynerenLabels._Labels.Labels.AskCoversTitle, this, VisualApplicationFramework.TextBlockDictionary.TextBlock14, VisualApplicationFramework.LabelDictionary.Label11, VisualApplicationFramework.WindowsDictionary.Window1);
            var integerUpDownCovers = VisualApplicationFramework.CiD.AddIntegerUpDownBase(popup.ControlWrapPanel, CynerenLabels._Labels.Labels.Covers, VisualApplicationFramework.IntegerUpDownDictionary.IntegerUpDown0, VisualApplicationFramework.LabelDictionary.Label25);
            integerUpDownCovers.Minimum = 1;
            integerUpDownCovers.Value = System.Math.Max(1, defaultCovers);
            integerUpDownCovers.FontSize = 20;
            integerUpDownCovers.Height = 44;
            popup.ShowEx();
            return popup.DialogResult != true ? null : integerUpDownCovers.Value;
        }
        /// <summary>
        /// Adds a table through a dialog. With no hall selected, the request is sent with a null
        /// hall ID and the hall list is reloaded afterwards.
        /// </summary>
        private void btnAddTable_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var hallId = this._cmbHall?.SelectedValue as long?;
            var createHall = hallId == null;
            var popup = new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Content, CynerenLabels._Labels.Labels.NewTable, this, VisualApplicationFramework.TextBlockDictionary.TextBlock14, VisualApplicationFramework.LabelDictionary.Label11, VisualApplicationFramework.WindowsDictionary.Window1);
            var textBoxName = VisualApplicationFramework.CiD.AddTextBox(popup.ControlWrapPanel, CynerenLabels._Labels.Labels.TableName, VisualApplicationFramework.TextBoxDictionary.TextBox0, VisualApplicationFramework.LabelDictionary.Label25);
            // The proposed name is numbered from the count of all loaded tables, merged ones
            // included: with 5 tables the name gets 6.
            textBoxName.Text = string.Format(CynerenLabels._Labels.Labels.TableDefaultName, this._tables.Length + 1);
            textBoxName.FontSize = 20;
            textBoxName.Height = 44;
            var integerUpDownSeats = VisualApplicationFramework.CiD.AddIntegerUpDownBase(popup.ControlWrapPanel, CynerenLabels._Labels.Labels.Seats, VisualApplicationFramework.IntegerUpDownDictionary.IntegerUpDown0, VisualApplicationFramework.LabelDictionary.Label25);
            integerUpDownSeats.Minimum = 1;
            integerUpDownSeats.Value = 2;
            integerUpDownSeats.FontSize = 20;
            integerUpDownSeats.Height = 44;
            var checkBoxOnlyThisService = VisualApplicationFramework.CiD.AddCheckBox(popup.ControlWrapPanel, CynerenLabels._Labels.Labels.OnlyForThisService, VisualApplicationFramework.LabelDictionary.Label25, VisualApplicationFramework.CheckBoxDictionary.CheckBox0, true, true, false);
            popup.ShowEx();
            if (popup.DialogResult != true)
            {
                return;
            }
            var username = Common.GlobalProperties.GlobalProperty.Instance().Token?.User?.Username;
            // A null seat value falls back to 2 and an undetermined checkbox to true.
            var response = this._service.AddRestaurantTableOnTheFly(hallId, textBoxName.Text, integerUpDownSeats.Value ?? 2, checkBoxOnlyThisService.IsChecked ?? true, username);
            if (response == null || !response.Result)
            {
                // Shows the service's exception message when the reply carries one, otherwise a
                // generic error.
                new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Error, response?.Ex?.Message ?? CynerenLabels._Labels.Labels.AddOrUpdateError, this, VisualApplicationFramework.TextBlockDictionary.TextBlock0, VisualApplicationFramework.LabelDictionary.Label11, VisualApplicationFramework.WindowsDictionary.Window1).ShowEx();
                return;
            }
            // Reloading halls selects the new hall when the reply names one; without an ID the
            // first hall is selected.
            if (createHall || response.HallWasCreated)
            {
                reloadHalls(response.RestaurantHallModel?.ID);
            }
            renderCanvas();
        }
        /// <summary>
        /// Toggles the hidden state of every selected table, so the same button hides visible
        /// tables and shows hidden ones again; each table is saved separately.
        /// </summary>
        private void btnRemoveForService_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (var model in this._tables.Where(w => this._selectedIds.Contains(w.ID)).ToList())
            {
                model.HiddenForService = !model.HiddenForService;
                this._service.AddOrUpdateRestaurantTable(model);
            }
            this._selectedIds.Clear();
            renderCanvas();
        }
        /// <summary>
        /// Needs a selected hall and at least two selected tables, matching the rule that enables
        /// the merge button.
        /// </summary>
        private void btnMergeTables_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this._cmbHall?.SelectedValue is not long hallId)
            {
                return;
            }
            var selected = this._tables.Where(w => this._selectedIds.Contains(w.ID)).ToList();
            if (selected.Count < 2)
            {
                return;
            }
            // The new temporary table joins the names with plus signs and adds up the seats:
            // tables T1 with 4 and T2 with 2 give T1+T2 with 6 seats.
            var virtualTable = new Common.Model.RestaurantTableModel()
            {
                HallId = hallId,
                Table = string.Join("+", selected.Select(s => s.Table)),
                Seats = selected.Sum(s => s.Seats),
                IsTemporary = true
            };
            var response = this._service.MergeRestaurantTables(selected.Select(s => s.ID).ToArray(), virtualTable);
            if (response == null || !response.Result)
            {
                new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Error, CynerenLabels._Labels.Labels.AddOrUpdateError, this, VisualApplicationFramework.TextBlockDictionary.TextBlock0, VisualApplicationFramework.LabelDictionary.Label11, VisualApplicationFramework.WindowsDictionary.Window1).ShowEx();
                return;
            }
            this._selectedIds.Clear();
            renderCanvas();
        }
        /// <summary>
        /// Asks for confirmation, then has the service reset the current hall's layout and redraws
        /// from the reloaded data.
        /// </summary>
        private void btnResetLayout_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this._cmbHall?.SelectedValue is not long hallId)
            {
                return;
            }
            var popup = new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Content, CynerenLabels._Labels.Labels.ConfirmResetLayout, this, VisualApplicationFramework.TextBlockDictionary.TextBlock14, VisualApplicationFramework.LabelDictionary.Label11, VisualApplicationFramework.WindowsDictionary.Window1);
            popup.ShowEx();
            if (popup.DialogResult != true)
            {
                return;
            }
            var response = this._service.ResetRestaurantHallLayout(hallId);
            if (response == null || !response.Result)
            {
                new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.Error, CynerenLabels._Labels.Labels.AddOrUpdateError, this, VisualApplicationFramework.TextBlockDictionary.TextBlock0, VisualApplicationFramework.LabelDictionary.Label11, VisualApplicationFramework.WindowsDictionary.Window1).ShowEx();
                return;
            }
            this._selectedIds.Clear();
            renderCanvas();
        }

        /// <summary>
        /// With the canvas cleared, later renderCanvas calls return at once.
        /// </summary>
        protected override void OnDispose()
        {
            this._canvas = null!;
        }
        protected override void OnFinalize()
        {
        }
    }
}
