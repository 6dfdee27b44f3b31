/*
 * Lays out the tables and decorations (walls, doors, free shapes) of one restaurant hall on a
 * canvas and saves each change through the service. Choosing a hall loads both lists into _tables
 * and _decorations, and renderCanvas rebuilds all visuals from them. Each visual holds its model
 * in Tag, so the drag, rotate and resize handlers write straight into that model. Touch
 * manipulation and a mouse fallback run side by side and share _gestureMoved: a gesture past the
 * threshold is saved as geometry, and a shorter one counts as a tap that selects. New or
 * duplicated items are first held as a template with a ghost that follows the pointer, and are
 * only saved when the canvas is clicked. The detail panel reflects the single selected table or
 * decoration and writes its values back on Apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Enum;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;
using PopUp = VisualApplicationFramework.PopUp;
using Shapes = System.Windows.Shapes;

namespace Client.Modules._RestaurantHalls
{
    /// <summary>
    /// Page: Restaurant-Tischplan – Tische der gewählten Halle per Drag & Drop
    /// auf einem freien Canvas positionieren. Tisch per Klick auswählen,
    /// Tische/Wände/Türen/Formen per Buttons hinzufügen, Vorlagen duplizieren
    /// und Layoutdaten im Detailpanel bearbeiten.
    /// </summary>
    public partial class RestaurantTableLayout : PageAncestralFullGrid
    {
        /// <summary>
        /// Carried in each resize handle's Tag. ApplyDelta moves one edge or corner of the owning
        /// item live during a drag, and Commit saves the item once the gesture ends. Both are
        /// closures over the item's model and container, built in buildTableVisual or
        /// buildDecorationVisual.
        /// </summary>
        private class ResizeHandleTag
        {
            public ResizeHandlePosition Position;
            public Action<ResizeHandlePosition, double, double> ApplyDelta;
            public Action Commit;
        }

        /// <summary>
        /// Handle positions. HandleDefs gives each its relative placement, and anchorSign maps each
        /// to the opposite point that stays fixed while resizing.
        /// </summary>
        private enum ResizeHandlePosition
        {
            TopLeft = 0,
            Top = 1,
            TopRight = 2,
            Left = 3,
            Right = 4,
            BottomLeft = 5,
            Bottom = 6,
            BottomRight = 7
        }

        /// <summary>
        /// Each entry is (fraction of width, fraction of height, position) for one handle. For an
        /// 80 by 40 item the Right handle sits at (80, 20) before the half-handle offset.
        /// updateGeometryVisual looks entries up by position with First, so every enum value needs
        /// an entry here.
        /// </summary>
        private static readonly (double, double, ResizeHandlePosition)[] HandleDefs = new (double, double, ResizeHandlePosition)[]
        {
            (0, 0, ResizeHandlePosition.TopLeft), (0.5, 0, ResizeHandlePosition.Top), (1, 0, ResizeHandlePosition.TopRight),
            (0, 0.5, ResizeHandlePosition.Left), (1, 0.5, ResizeHandlePosition.Right),
            (0, 1, ResizeHandlePosition.BottomLeft), (0.5, 1, ResizeHandlePosition.Bottom), (1, 1, ResizeHandlePosition.BottomRight)
        };

        /// <summary>
        /// Toolbar and hall selector controls, built in createButton.
        /// </summary>
        private ComboBox _cmbHall;
        private TextBlock _txtHallSummary;
        private Button _btnAddTable;
        private Button _btnDelete;
        private Button _btnDuplicate;
        private Button _btnAddWall;
        private Button _btnAddDoor;
        private Button _btnAddShape;
        /// <summary>
        /// Holds the hall's items as absolutely positioned children. Its ActualWidth and
        /// ActualHeight are the bounds clampToCanvas keeps items inside.
        /// </summary>
        private Canvas _canvas;
        /// <summary>
        /// Detail panel controls, built once in createDetailPanel; updateDetailPanel shows only the
        /// rows that fit the current selection.
        /// </summary>
        private GroupBox _grpDetail;
        private TextBox _txtName;
        private TextBox _txtDescription;
        private TextBox _txtInfo;
        private Xceed.Wpf.Toolkit.IntegerUpDown _intSeats;
        private ComboBox _cmbShape;
        private ComboBox _cmbDecorationType;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblWidth;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblHeight;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblRotation;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblFontSize;
        private CheckBox _chkEnabled;
        private CheckBox _chkFontBold;
        private Xceed.Wpf.Toolkit.ColorPicker _cpkFontColor;
        private Xceed.Wpf.Toolkit.ColorPicker _cpkFillColor;
        private Xceed.Wpf.Toolkit.ColorPicker _cpkBorderColor;
        private Button _btnApplyDetail;
        private Button _btnRotateLeft;
        private Button _btnRotateRight;
        private Button _btnDeleteDecoration;
        /// <summary>
        /// _client is passed in by the caller, and _service wraps it for every load, save and
        /// delete on this page.
        /// </summary>
        private Client.Services.Service _service;
        private CR_ClientManagerService.ClientManagerService _client;

        /// <summary>
        /// The current hall's tables and decorations as last loaded or saved. renderCanvas draws
        /// from these arrays, and persistTable and persistDecoration swap in the saved copy by ID.
        /// </summary>
        private RestaurantTableModel[] _tables = Array.Empty<RestaurantTableModel>();
        private RestaurantHallDecorationModel[] _decorations = Array.Empty<RestaurantHallDecorationModel>();
        /// <summary>
        /// Selected table IDs. Tapping can select several tables, but resize handles, delete,
        /// apply, duplicate and rotate act only when exactly one is selected. toggleSelection
        /// clears the decoration selection, and selectDecoration clears this set.
        /// </summary>
        private readonly HashSet<long> _selectedIds = new HashSet<long>();
        private long? _selectedDecorationId;
        /// <summary>
        /// Mouse-fallback drag state: the element that captured the mouse, the canvas point of the
        /// last processed move, and whether the pointer has passed DragThreshold since the press.
        /// The touch handlers also set and clear _gestureMoved.
        /// </summary>
        private FrameworkElement _draggingElement;
        private Point _dragStartPoint;
        private bool _gestureMoved;
        /// <summary>
        /// Distance in pixels on either axis that the pointer must travel before a press counts as
        /// a drag rather than a tap.
        /// </summary>
        private const double DragThreshold = 4;
        /// <summary>
        /// Side length used when a table's stored Width or Height is zero or less.
        /// </summary>
        private const double DefaultTableSize = 80;
        /// <summary>
        /// Degrees turned per click of a rotate button.
        /// </summary>
        private const double RotationStep = 15;
        /// <summary>
        /// Pending placement. At most one template is set, and only together with _placementGhost;
        /// cancelPendingPlacement clears all three.
        /// </summary>
        private RestaurantTableModel _pendingTableTemplate;
        private RestaurantHallDecorationModel _pendingDecorationTemplate;
        private FrameworkElement _placementGhost;

        /// <summary>
        /// The first two base arguments are the page title and image labels. _service is built on
        /// the passed client here, before AfterLoad uses it.
        /// </summary>
        public RestaurantTableLayout(string namePage, CR_ClientManagerService.ClientManagerService client)
            : base(CynerenLabels._Labels.Labels.RestaurantTableLayout, CynerenLabels._Labels.Labels.RestaurantHalls_Img, namePage)
        {
            InitializeComponent();
            _client = client;
            _service = new Client.Services.Service(_client);
        }

        /// <summary>
        /// Fills the hall combo with halls from the service, treating a null result as none, and
        /// selects the first. Setting SelectedIndex raises SelectionChanged, which loads and draws
        /// that hall. With no halls the canvas stays empty and updateDetailPanel leaves the detail
        /// panel disabled.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            RestaurantHallModel[] halls = _service.GetRestaurantHalls(
                new RestaurantHallsFilter("", null, false, true)) ?? Array.Empty<RestaurantHallModel>();
            CiD.AddSource(_cmbHall, halls, nameof(RestaurantHallModel.ID), nameof(RestaurantHallModel.Hall));
            if (halls.Length > 0)
                _cmbHall.SelectedIndex = 0;
            updateDetailPanel();
        }

        /// <summary>
        /// Builds two rows above the page: the toolbar with add, delete and duplicate buttons, and
        /// the hall selector with a summary text beside it.
        /// </summary>
        protected override void createButton(WrapPanel wrapPanel)
        {
            StackPanel topRow = CiD.AddStackPanel(wrapPanel, StackPanelDictionary.Vertical, false);
            topRow.Margin = new Thickness(0);

            WrapPanel toolBar = CiD.AddWrapPanel(topRow, WrapPanelDictionary.Horizontal);

            _btnAddTable = CiD.AddButton(toolBar, CynerenLabels._Labels.Labels.AddTable, CynerenLabels._Labels.Labels.Add_Img,
                ButtonDictionary.ButtonRegular, ImageDictionary.ButtonRegular, LabelDictionary.ButtonRegular);
            _btnAddTable.Click += btnAddTable_Click;

            _btnAddWall = CiD.AddButton(toolBar, CynerenLabels._Labels.Labels.AddWall, CynerenLabels._Labels.Labels.Add_Img,
                ButtonDictionary.ButtonRegular, ImageDictionary.ButtonRegular, LabelDictionary.ButtonRegular);
            // Each decoration button starts placement with its own default size, width by height:
            // wall 120×14, door 40×10, shape 60×60.
            _btnAddWall.Click += (s, e) => addDecoration(RestaurantDecorationType.Wall, 120, 14);

            _btnAddDoor = CiD.AddButton(toolBar, CynerenLabels._Labels.Labels.AddDoor, CynerenLabels._Labels.Labels.Add_Img,
                ButtonDictionary.ButtonRegular, ImageDictionary.ButtonRegular, LabelDictionary.ButtonRegular);
            _btnAddDoor.Click += (s, e) => addDecoration(RestaurantDecorationType.Door, 40, 10);

            _btnAddShape = CiD.AddButton(toolBar, CynerenLabels._Labels.Labels.AddShape, CynerenLabels._Labels.Labels.Add_Img,
                ButtonDictionary.ButtonRegular, ImageDictionary.ButtonRegular, LabelDictionary.ButtonRegular);
            _btnAddShape.Click += (s, e) => addDecoration(RestaurantDecorationType.Shape, 60, 60);

            _btnDelete = CiD.AddButton(toolBar, CynerenLabels._Labels.Labels.Delete, CynerenLabels._Labels.Labels.Delete_Img,
                ButtonDictionary.ButtonRegular, ImageDictionary.ButtonRegular, LabelDictionary.ButtonRegular);
            _btnDelete.Click += btnDelete_Click;

            _btnDuplicate = CiD.AddButton(toolBar, CynerenLabels._Labels.Labels.Duplicate, CynerenLabels._Labels.Labels.Add_Img,
                ButtonDictionary.ButtonRegular, ImageDictionary.ButtonRegular, LabelDictionary.ButtonRegular);
            _btnDuplicate.Click += btnDuplicate_Click;

            WrapPanel loadRow = CiD.AddWrapPanel(topRow, WrapPanelDictionary.Horizontal);

            _cmbHall = CiD.AddComboBox(loadRow, CynerenLabels._Labels.Labels.RestaurantHalls,
                LabelDictionary.Nein, ComboboxDictionary.Regular);
            // Changing the hall drops any selection and reloads; see cmbHall_SelectionChanged.
            _cmbHall.SelectionChanged += cmbHall_SelectionChanged;

            // Filled by updateHallSummary after each render.
            _txtHallSummary = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(15, 0, 0, 0),
                FontWeight = FontWeights.SemiBold
            };
            CiD.AddChild(_txtHallSummary, loadRow);
        }

        /// <summary>
        /// Splits the page into the canvas, which takes all remaining width, and a fixed 460-pixel
        /// detail column. The detail group stays disabled until something is selected.
        /// </summary>
        protected override void createFullGrid(DockPanel dockPanel)
        {
            Grid mainGrid = new Grid();
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(460) });
            CiD.AddChild(mainGrid, dockPanel);

            // A Transparent background, unlike a null one, makes the empty canvas area
            // hit-testable, so placement clicks and moves between items reach the canvas.
            // ClipToBounds keeps dragged items from drawing over the detail column.
            _canvas = new Canvas
            {
                Background = System.Windows.Media.Brushes.Transparent,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                ClipToBounds = true
            };
            _canvas.PreviewMouseMove += canvas_PreviewMouseMove;
            _canvas.PreviewMouseLeftButtonDown += canvas_PreviewMouseLeftButtonDown;
            // A right click during placement cancels it. Otherwise right clicks pass through
            // untouched.
            _canvas.PreviewMouseRightButtonDown += (s, e) =>
            {
                if (_placementGhost != null) { cancelPendingPlacement(); e.Handled = true; }
            };
            Grid.SetColumn(_canvas, 0);
            mainGrid.Children.Add(_canvas);

            _grpDetail = CiD.AddGroupBox(mainGrid, CynerenLabels._Labels.Labels.TableDetail, GroupBoxDictionary.Regular);
            Grid.SetColumn(_grpDetail, 1);
            _grpDetail.IsEnabled = false;
            createDetailPanel(_grpDetail);
        }

        /// <summary>
        /// Every row is built once, and updateDetailPanel later collapses the rows that do not
        /// apply to a table or to a decoration. The width, height and rotation rows are never
        /// collapsed.
        /// </summary>
        private void createDetailPanel(GroupBox groupBox)
        {
            StackPanel panel = CiD.AddStackPanel(groupBox, StackPanelDictionary.Vertical, false);

            _txtName = CiD.AddTextBox(panel, CynerenLabels._Labels.Labels.RestaurantTable,
                TextBoxDictionary.DefaultText, LabelDictionary.LeftTop_Wrap);
            _txtDescription = CiD.AddTextBox(panel, CynerenLabels._Labels.Labels.Description,
                TextBoxDictionary.DefaultText, LabelDictionary.LeftTop_Wrap);
            _txtInfo = CiD.AddTextBox(panel, CynerenLabels._Labels.Labels.Info,
                TextBoxDictionary.DefaultText, LabelDictionary.LeftTop_Wrap);
            _intSeats = CiD.AddIntegerUpDownBase(panel, CynerenLabels._Labels.Labels.Seats,
                IntegerUpDownDictionary.Default, LabelDictionary.LeftTop_Wrap);

            _cmbShape = CiD.AddComboBox(panel, CynerenLabels._Labels.Labels.Shape,
                LabelDictionary.LeftTop_Wrap, ComboboxDictionary.Regular);
            CiD.AddSourceEnum(_cmbShape, typeof(TableShape));

            _cmbDecorationType = CiD.AddComboBox(panel, CynerenLabels._Labels.Labels.DecorationType,
                LabelDictionary.LeftTop_Wrap, ComboboxDictionary.Regular);
            CiD.AddSourceEnum(_cmbDecorationType, typeof(RestaurantDecorationType));

            _dblWidth = CiD.AddDoubleUpDown(panel, CynerenLabels._Labels.Labels.Width,
                DoubleUpDownDictionary.Default, LabelDictionary.LeftTop_Wrap);
            // Width, height and rotation show two decimals; font size shows none.
            _dblWidth.FormatString = "F2";
            _dblHeight = CiD.AddDoubleUpDown(panel, CynerenLabels._Labels.Labels.Height,
                DoubleUpDownDictionary.Default, LabelDictionary.LeftTop_Wrap);
            _dblHeight.FormatString = "F2";
            _dblFontSize = CiD.AddDoubleUpDown(panel, CynerenLabels._Labels.Labels.FontSize,
                DoubleUpDownDictionary.Default, LabelDictionary.LeftTop_Wrap);
            _dblFontSize.FormatString = "F0";

            _cpkFontColor = CiD.AddColorPicker(panel, CynerenLabels._Labels.Labels.FontColor,
                ColorPickerDictionary.Regular, "", LabelDictionary.LeftTop_Wrap);
            _chkFontBold = CiD.AddCheckBox(panel, CynerenLabels._Labels.Labels.Bold,
                LabelDictionary.LeftTop_Wrap, CheckBoxDictionary.Regular);
            _cpkFillColor = CiD.AddColorPicker(panel, CynerenLabels._Labels.Labels.FillColor,
                ColorPickerDictionary.Regular, "", LabelDictionary.LeftTop_Wrap);
            _cpkBorderColor = CiD.AddColorPicker(panel, CynerenLabels._Labels.Labels.BorderColor,
                ColorPickerDictionary.Regular, "", LabelDictionary.LeftTop_Wrap);

            _chkEnabled = CiD.AddCheckBox(panel, CynerenLabels._Labels.Labels.Enabled,
                LabelDictionary.LeftTop_Wrap, CheckBoxDictionary.Regular);

            WrapPanel rotationRow = CiD.AddWrapPanel(panel, WrapPanelDictionary.Horizontal);
            _dblRotation = CiD.AddDoubleUpDown(rotationRow, CynerenLabels._Labels.Labels.Rotation,
                DoubleUpDownDictionary.Default, LabelDictionary.LeftTop_Wrap);
            _dblRotation.FormatString = "F2";
            // The rotate buttons call rotateSelected with minus or plus RotationStep, which saves
            // at once without Apply.
            _btnRotateLeft = new Button { Content = "↺", Width = 44, Height = 32, Margin = new Thickness(6, 0, 0, 0), Style = CiD.GetStyle("ButtonPopUpDoubleList") };
            CiD.AddChild(_btnRotateLeft, rotationRow);
            _btnRotateLeft.Click += (s, e) => rotateSelected(-RotationStep);
            _btnRotateRight = new Button { Content = "↻", Width = 44, Height = 32, Margin = new Thickness(4, 0, 0, 0), Style = CiD.GetStyle("ButtonPopUpDoubleList") };
            CiD.AddChild(_btnRotateRight, rotationRow);
            _btnRotateRight.Click += (s, e) => rotateSelected(RotationStep);

            // Apply writes all panel values into the selected item and saves it; see
            // btnApplyDetail_Click. The second Delete button acts only on the selected decoration.
            _btnApplyDetail = CiD.AddButton(panel, CynerenLabels._Labels.Labels.Apply, CynerenLabels._Labels.Labels.Save_Img,
                ButtonDictionary.ButtonRegular, ImageDictionary.ButtonRegular, LabelDictionary.ButtonRegular);
            _btnApplyDetail.Click += btnApplyDetail_Click;

            _btnDeleteDecoration = CiD.AddButton(panel, CynerenLabels._Labels.Labels.Delete, CynerenLabels._Labels.Labels.Delete_Img,
                ButtonDictionary.ButtonRegular, ImageDictionary.ButtonRegular, LabelDictionary.ButtonRegular);
            _btnDeleteDecoration.Click += btnDeleteDecoration_Click;
        }

        /// <summary>
        /// The selection IDs belong to the previous hall, so they are cleared before the new hall
        /// is loaded.
        /// </summary>
        private void cmbHall_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _selectedIds.Clear();
            _selectedDecorationId = null;
            loadHallContent();
        }

        /// <summary>
        /// Reads the hall ID from the combo. When no hall is selected, or a service call returns
        /// null, the matching array becomes empty. Both lists are fetched before renderCanvas, so
        /// one render shows tables and decorations of the same hall.
        /// </summary>
        private void loadHallContent()
        {
            long? hallId = _cmbHall.SelectedValue as long?;
            _tables = hallId.HasValue
                ? _service.GetRestaurantTables(new RestaurantTablesFilter("", null, false, true) { HallId = hallId.Value }) ?? Array.Empty<RestaurantTableModel>()
                : Array.Empty<RestaurantTableModel>();
            _decorations = hallId.HasValue
                ? _service.GetRestaurantHallDecorations(new RestaurantHallDecorationsFilter(null, false, true) { HallId = hallId.Value }) ?? Array.Empty<RestaurantHallDecorationModel>()
                : Array.Empty<RestaurantHallDecorationModel>();
            renderCanvas();
        }

        /// <summary>
        /// Rebuilds the whole canvas from _tables and _decorations, so every visual, handle and
        /// highlight matches the current models and selection. Pending placement is cancelled
        /// first, because clearing the children would remove the ghost while _placementGhost still
        /// pointed to it. The method ends by refreshing the summary and the detail panel, which is
        /// why most actions finish by calling it.
        /// </summary>
        private void renderCanvas()
        {
            cancelPendingPlacement();
            _canvas.Children.Clear();

            // Wände und Formen liegen hinter den Tischen.
            foreach (var model in _decorations)
            {
                // The visual's top-left comes from PosX/PosY, and the rotation set in
                // buildDecorationVisual turns it about its centre. PosX/PosY therefore remain the
                // unrotated top-left corner.
                var element = buildDecorationVisual(model);
                Canvas.SetLeft(element, model.PosX);
                Canvas.SetTop(element, model.PosY);
                _canvas.Children.Add(element);
            }

            // Merged-Targets (Gruppenköpfe) werden nicht als Einzel-Tisch dargestellt.
            var groupTargetIds = new HashSet<long>(
                _tables.Where(t => t.MergedIntoTableId.HasValue).Select(t => t.MergedIntoTableId.Value));

            // A table whose ID was collected above is skipped. For example, if tables 7 and 8 both
            // have MergedIntoTableId 5, table 5 is not drawn while 7 and 8 are.
            foreach (var model in _tables)
            {
                if (groupTargetIds.Contains(model.ID)) continue;
                var element = buildTableVisual(model);
                Canvas.SetLeft(element, model.PosX);
                Canvas.SetTop(element, model.PosY);
                _canvas.Children.Add(element);
            }

            // The same skip set is passed on, so the summary counts exactly the drawn tables.
            updateHallSummary(groupTargetIds);
            updateDetailPanel();
        }

        /// <summary>
        /// Formats the HallSummary label with the number of drawn tables and their seat total. For
        /// example, tables with 4, 4 and 2 seats, where the 2-seat one is a merge target, give 2
        /// and 8.
        /// </summary>
        private void updateHallSummary(HashSet<long> groupTargetIds)
        {
            var singles = _tables.Where(t => !groupTargetIds.Contains(t.ID)).ToArray();
            _txtHallSummary.Text = string.Format(CynerenLabels._Labels.Labels.HallSummary, singles.Length, singles.Sum(t => t.Seats));
        }

        /// <summary>
        /// Builds one table as a Grid holding the shape, a label and, when it is the only selected
        /// table, eight resize handles. Tag holds the model itself, so the gesture handlers edit it
        /// in place. A Width or Height of zero or less draws at DefaultTableSize, and hidden tables
        /// draw at 35% opacity.
        /// </summary>
        private FrameworkElement buildTableVisual(RestaurantTableModel model)
        {
            Grid container = new Grid
            {
                Width = model.Width > 0 ? model.Width : DefaultTableSize,
                Height = model.Height > 0 ? model.Height : DefaultTableSize,
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = new System.Windows.Media.RotateTransform(model.Rotation),
                Tag = model,
                Opacity = model.HiddenForService ? 0.35d : 1d,
                IsManipulationEnabled = true,
                Margin = new Thickness(5)
            };

            // Stored colours are strings; a null result means the built-in default below is used.
            var fill = hexToColor(model.FillColor);
            var border = hexToColor(model.BorderColor);
            var font = hexToColor(model.FontColor);

            // Circular tables become ellipses; every other shape becomes a rounded rectangle.
            Shapes.Shape shape = model.Shape == TableShape.Circular
                ? (Shapes.Shape)new Shapes.Ellipse()
                : new Shapes.Rectangle { RadiusX = 6, RadiusY = 6 };
            // A table with an open order always gets the fixed warm fill, overriding its own
            // FillColor.
            shape.Fill = new System.Windows.Media.SolidColorBrush(model.OpenOrderId.HasValue
                ? System.Windows.Media.Color.FromRgb(217, 122, 90)
                : fill ?? System.Windows.Media.Color.FromRgb(156, 197, 168));
            // Stroke priority runs from selected (orange, thickness 4), to a table that has a
            // MergedIntoTableId (purple, 3), to a temporary table (teal), to its own BorderColor
            // or the dark default. For dashes, hidden (4,3) wins over temporary (2,2).
            bool selected = _selectedIds.Contains(model.ID);
            bool isTargetGroup = model.MergedIntoTableId != null;
            shape.Stroke = new System.Windows.Media.SolidColorBrush(selected
                ? System.Windows.Media.Colors.Orange
                : (isTargetGroup
                    ? System.Windows.Media.Colors.MediumPurple
                    : (model.IsTemporary ? System.Windows.Media.Color.FromRgb(26, 158, 158) : border ?? System.Windows.Media.Color.FromRgb(24, 60, 89))));
            shape.StrokeThickness = selected ? 4 : (isTargetGroup ? 3 : 1.5);
            if (model.HiddenForService)
                shape.StrokeDashArray = new System.Windows.Media.DoubleCollection { 4, 3 };
            else if (model.IsTemporary)
                shape.StrokeDashArray = new System.Windows.Media.DoubleCollection { 2, 2 };
            container.Children.Add(shape);

            // The label shows the name, the seat count and, if set, Info on separate lines. It is
            // rotated by the negative table angle so it stays upright on screen. It is not
            // hit-testable, so clicks reach the container. The "Label" tag lets
            // updateLabelCounterRotation find it during live rotation.
            TextBlock text = new TextBlock
            {
                Text = $"{model.Table}{Environment.NewLine}{CynerenLabels._Labels.Labels.Seats}: {model.Seats}" + (string.IsNullOrEmpty(model.Info) ? "" : Environment.NewLine + model.Info),
                TextAlignment = System.Windows.TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                TextWrapping = TextWrapping.Wrap,
                FontSize = model.FontSize.GetValueOrDefault(12),
                FontWeight = model.FontBold ? FontWeights.Bold : FontWeights.SemiBold,
                Foreground = new System.Windows.Media.SolidColorBrush(font ?? System.Windows.Media.Colors.Black),
                IsHitTestVisible = false,
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = new System.Windows.Media.RotateTransform(-model.Rotation)
            };
            text.Tag = "Label";
            container.Children.Add(text);

            // Touch and mouse handlers are both attached; each path applies moves and decides
            // between drag and tap on its own.
            container.ManipulationStarting += planItem_ManipulationStarting;
            container.ManipulationDelta += planItem_ManipulationDelta;
            container.ManipulationCompleted += planItem_ManipulationCompleted;
            container.PreviewMouseLeftButtonDown += planItem_PreviewMouseLeftButtonDown;
            container.PreviewMouseLeftButtonUp += planItem_PreviewMouseLeftButtonUp;

            // Eckpunktgriffe zum Größe ändern (nur bei einzeln ausgewähltem Tisch).
            if (selected && _selectedIds.Count == 1)
            {
                // Resize handles for a table, with a 30-pixel minimum. The delta callback writes
                // position and size into the model and moves the existing container without
                // re-rendering, because renderCanvas removes and rebuilds every child, including
                // the handle being dragged. Saving and redrawing happen only in the commit
                // callback at the end of the gesture.
                addResizeHandles(container, model.Width, model.Height,
                    (pos, dxW, dyW) =>
                    {
                        var px = model.PosX; var py = model.PosY; var w = model.Width; var h = model.Height;
                        resizeGeometry(pos, model.Rotation, dxW, dyW, ref px, ref py, ref w, ref h, 30);
                        model.PosX = px; model.PosY = py; model.Width = w; model.Height = h;
                        updateGeometryVisual(container, model.PosX, model.PosY, model.Width, model.Height);
                    },
                    () =>
                    {
                        saveTableGeometry(model);
                        renderCanvas();
                    });
            }

            return container;
        }

        /// <summary>
        /// Builds a decoration the same way buildTableVisual builds a table. The default size is 30
        /// when the stored size is zero or less, there is no hidden or order styling, and a label
        /// appears only when Info is set. A selected decoration gets resize handles with a 10-pixel
        /// minimum.
        /// </summary>
        private FrameworkElement buildDecorationVisual(RestaurantHallDecorationModel model)
        {
            bool selected = _selectedDecorationId == model.ID;
            Grid container = new Grid
            {
                Width = model.Width > 0 ? model.Width : 30,
                Height = model.Height > 0 ? model.Height : 30,
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = new System.Windows.Media.RotateTransform(model.Rotation),
                Tag = model,
                IsManipulationEnabled = true
            };

            var fill = hexToColor(model.FillColor);
            var border = hexToColor(model.BorderColor);
            var font = hexToColor(model.FontColor);

            // Only decorations of type Shape honour a Circular shape; walls and doors are always
            // rectangles.
            bool isCircle = model.Type == RestaurantDecorationType.Shape && model.Shape == TableShape.Circular;
            Shapes.Shape shape = isCircle ? (Shapes.Shape)new Shapes.Ellipse() : new Shapes.Rectangle();
            // Without a stored fill, the type colour from decorationColor is used.
            shape.Fill = new System.Windows.Media.SolidColorBrush(fill ?? decorationColor(model.Type));
            shape.Stroke = new System.Windows.Media.SolidColorBrush(selected ? System.Windows.Media.Colors.Orange : (border ?? System.Windows.Media.Colors.Black));
            shape.StrokeThickness = selected ? 3 : 1;
            container.Children.Add(shape);

            if (!string.IsNullOrEmpty(model.Info))
            {
                TextBlock text = new TextBlock
                {
                    Text = model.Info,
                    TextAlignment = System.Windows.TextAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    TextWrapping = TextWrapping.Wrap,
                    FontWeight = model.FontBold ? FontWeights.Bold : FontWeights.SemiBold,
                    FontSize = model.FontSize.GetValueOrDefault(12),
                    Foreground = new System.Windows.Media.SolidColorBrush(font ?? System.Windows.Media.Colors.Black),
                    IsHitTestVisible = false,
                    RenderTransformOrigin = new Point(0.5, 0.5),
                    RenderTransform = new System.Windows.Media.RotateTransform(-model.Rotation)
                };
                text.Tag = "Label";
                container.Children.Add(text);
            }

            container.ManipulationStarting += planItem_ManipulationStarting;
            container.ManipulationDelta += planItem_ManipulationDelta;
            container.ManipulationCompleted += planItem_ManipulationCompleted;
            container.PreviewMouseLeftButtonDown += planItem_PreviewMouseLeftButtonDown;
            container.PreviewMouseLeftButtonUp += planItem_PreviewMouseLeftButtonUp;

            if (selected)
            {
                addResizeHandles(container, model.Width, model.Height,
                    (pos, dxW, dyW) =>
                    {
                        var px = model.PosX; var py = model.PosY; var w = model.Width; var h = model.Height;
                        resizeGeometry(pos, model.Rotation, dxW, dyW, ref px, ref py, ref w, ref h, 10);
                        model.PosX = px; model.PosY = py; model.Width = w; model.Height = h;
                        updateGeometryVisual(container, model.PosX, model.PosY, model.Width, model.Height);
                    },
                    () =>
                    {
                        persistDecoration(model);
                        renderCanvas();
                    });
            }

            return container;
        }

        /// <summary>
        /// Default fill for each decoration type, also used for the placement ghost. Any unlisted
        /// type is gray.
        /// </summary>
        private static System.Windows.Media.Color decorationColor(RestaurantDecorationType type)
        {
            switch (type)
            {
                case RestaurantDecorationType.Wall: return System.Windows.Media.Color.FromRgb(107, 91, 77);
                case RestaurantDecorationType.Door: return System.Windows.Media.Color.FromRgb(201, 166, 122);
                case RestaurantDecorationType.Shape: return System.Windows.Media.Color.FromRgb(122, 156, 184);
                default: return System.Windows.Media.Colors.Gray;
            }
        }

        /// <summary>
        /// Adds a 14-pixel square handle for each HandleDefs entry. It is positioned from the
        /// container's top-left and shifted back by 7, so it is centred on its edge or corner. The
        /// handle's ManipulationStarting makes the canvas the container, so resize deltas arrive in
        /// canvas coordinates.
        /// </summary>
        private void addResizeHandles(Grid container, double width, double height, Action<ResizeHandlePosition, double, double> onDelta, Action onCommit)
        {
            foreach (var def in HandleDefs)
            {
                var handle = new Shapes.Rectangle
                {
                    Width = 14,
                    Height = 14,
                    Fill = System.Windows.Media.Brushes.White,
                    Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(24, 60, 89)),
                    StrokeThickness = 1.5,
                    Cursor = Cursors.SizeAll,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    RenderTransform = new System.Windows.Media.TranslateTransform(def.Item1 * width - 7, def.Item2 * height - 7),
                    IsManipulationEnabled = true,
                    Tag = new ResizeHandleTag { Position = def.Item3, ApplyDelta = onDelta, Commit = onCommit }
                };
                handle.ManipulationStarting += (s, e) =>
                {
                    e.ManipulationContainer = _canvas;
                    e.Handled = true;
                };
                handle.ManipulationDelta += resizeHandle_ManipulationDelta;
                handle.ManipulationCompleted += resizeHandle_ManipulationCompleted;
                handle.PreviewMouseLeftButtonDown += resizeHandle_PreviewMouseLeftButtonDown;
                handle.PreviewMouseLeftButtonUp += resizeHandle_PreviewMouseLeftButtonUp;
                container.Children.Add(handle);
            }
        }

        /// <summary>
        /// Sets the counter-rotation of every child tagged "Label" to the negative item angle,
        /// keeping text upright while an item rotates live without a re-render. Elements that are
        /// not panels are left unchanged.
        /// </summary>
        private static void updateLabelCounterRotation(FrameworkElement container, double rotation)
        {
            if (container is Panel panel)
            {
                foreach (var child in panel.Children)
                {
                    if (child is FrameworkElement element && Equals(element.Tag, "Label") && element.RenderTransform is System.Windows.Media.RotateTransform rt)
                        rt.Angle = -rotation;
                }
            }
        }

        /// <summary>
        /// Applies a new size and position to an existing item during a resize drag and moves its
        /// handles to match, finding each handle's fractions by its Position. For example, width
        /// 100 puts the Right handle at 100 − 7 = 93.
        /// </summary>
        private void updateGeometryVisual(Grid container, double posX, double posY, double width, double height)
        {
            container.Width = width;
            container.Height = height;
            Canvas.SetLeft(container, posX);
            Canvas.SetTop(container, posY);
            foreach (System.Windows.UIElement child in container.Children)
            {
                if (child is Shapes.Rectangle rectangle && rectangle.Tag is ResizeHandleTag tag
                    && rectangle.RenderTransform is System.Windows.Media.TranslateTransform transform)
                {
                    var def = HandleDefs.First(h => h.Item3 == tag.Position);
                    transform.X = def.Item1 * width - rectangle.Width / 2;
                    transform.Y = def.Item2 * height - rectangle.Height / 2;
                }
            }
        }

        /// <summary>
        /// Zieht den angefassten Eckpunkt um den Drag-Delta (bildschirm-stabil)
        /// und passt die gegenüberliegende Seite an.
        /// </summary>
        private void resizeGeometry(ResizeHandlePosition pos, double rotation, double dxWorld, double dyWorld,
            ref double posX, ref double posY, ref double width, ref double height, double minSize)
        {
            // Delta in Element-lokale Koordinaten.
            double rad = -rotation * Math.PI / 180.0;
            // The drag delta arrives in canvas coordinates, and rotating it by the negative item
            // angle expresses it in the item's own axes. For example, at rotation 90 a drag of (0,
            // 10) becomes local (10, 0), so the Right handle widens the item.
            double cos = Math.Cos(rad), sin = Math.Sin(rad);
            double dxLocal = dxWorld * cos - dyWorld * sin;
            double dyLocal = dxWorld * sin + dyWorld * cos;

            // Each handle changes only the edges it touches. Left and top handles subtract,
            // because moving them toward the positive local axes shrinks the item. Sizes are then
            // raised to minSize, so an overshooting drag stops at the minimum instead of going
            // negative.
            double newWidth = width, newHeight = height;
            switch (pos)
            {
                case ResizeHandlePosition.TopLeft: newWidth -= dxLocal; newHeight -= dyLocal; break;
                case ResizeHandlePosition.Top: newHeight -= dyLocal; break;
                case ResizeHandlePosition.TopRight: newWidth += dxLocal; newHeight -= dyLocal; break;
                case ResizeHandlePosition.Left: newWidth -= dxLocal; break;
                case ResizeHandlePosition.Right: newWidth += dxLocal; break;
                case ResizeHandlePosition.BottomLeft: newWidth -= dxLocal; newHeight += dyLocal; break;
                case ResizeHandlePosition.Bottom: newHeight += dyLocal; break;
                case ResizeHandlePosition.BottomRight: newWidth += dxLocal; newHeight += dyLocal; break;
            }
            if (newWidth < minSize) newWidth = minSize;
            if (newHeight < minSize) newHeight = minSize;

            // Gegenüberliegenden Eckpunkt fixieren, Mittelpunkt nachziehen.
            var (signX, signY) = anchorSign(pos);
            // The point opposite the handle is found on the canvas using the old size. The new
            // centre is then placed so that this point keeps its position at the new size. For
            // example, at rotation 0 an 80×80 item at (100,100), with BottomRight dragged by
            // (10,5), becomes 90×85. Its anchor stays at (100,100), its new centre is (145,142.5)
            // and its new top-left is (100,100), so the top-left corner stays put.
            double cx = posX + width / 2;
            double cy = posY + height / 2;
            double angle = rotation * Math.PI / 180.0;
            double acos = Math.Cos(angle), asin = Math.Sin(angle);
            double ax = signX * width / 2, ay = signY * height / 2;
            double anchorWorldX = cx + ax * acos - ay * asin;
            double anchorWorldY = cy + ax * asin + ay * acos;
            double nax = signX * newWidth / 2, nay = signY * newHeight / 2;
            double newCx = anchorWorldX - (nax * acos - nay * asin);
            double newCy = anchorWorldY - (nax * asin + nay * acos);

            // PosX/PosY are the unrotated top-left, so they are recovered from the centre.
            // Clamping can still shift the whole item, anchor included, if it would leave the
            // canvas.
            double newX = newCx - newWidth / 2;
            double newY = newCy - newHeight / 2;
            clampToCanvas(ref newX, ref newY, newWidth, newHeight, rotation);

            posX = newX; posY = newY; width = newWidth; height = newHeight;
        }

        /// <summary>
        /// Sign of the fixed point relative to the centre, in half-sizes. A corner handle fixes the
        /// opposite corner, and an edge handle fixes the middle of the opposite edge, with 0 on the
        /// free axis. For example, TopLeft gives (1, 1), the bottom-right corner.
        /// </summary>
        private static (double, double) anchorSign(ResizeHandlePosition pos)
        {
            switch (pos)
            {
                case ResizeHandlePosition.TopLeft: return (1, 1);
                case ResizeHandlePosition.Top: return (0, 1);
                case ResizeHandlePosition.TopRight: return (-1, 1);
                case ResizeHandlePosition.Left: return (1, 0);
                case ResizeHandlePosition.Right: return (-1, 0);
                case ResizeHandlePosition.BottomLeft: return (1, -1);
                case ResizeHandlePosition.Bottom: return (0, -1);
                case ResizeHandlePosition.BottomRight: return (-1, -1);
                default: return (0, 0);
            }
        }

        /// <summary>
        /// Width and height of the axis-aligned box around a w×h rectangle rotated by the given
        /// degrees. For example, 80×40 at 90° gives 40×80, and 80×80 at 45° gives about 113×113.
        /// </summary>
        private static (double, double) rotatedBounds(double w, double h, double rotationDegrees)
        {
            double rad = rotationDegrees * Math.PI / 180.0;
            double a = Math.Abs(Math.Cos(rad)), b = Math.Abs(Math.Sin(rad));
            return (w * a + h * b, w * b + h * a);
        }

        /// <summary>
        /// Haelt das Element vollstaendig innerhalb des sichtbaren Canvas-Bereichs.
        /// Arbeitet mit der Bounding-Box des gedrehten Rechtecks (rotationsabhaengig),
        /// statt nur die linke obere Ecke gegen 0..Max zu klemmen.
        /// </summary>
        private void clampToCanvas(ref double x, ref double y, double w, double h, double rotationDegrees)
        {
            // Clamping works on the centre, which must lie at least half the rotated box from each
            // canvas edge. For example, on a 500-wide canvas an unrotated 80×80 item at x = 470
            // has its centre cut from 510 to 460, so x becomes 420. If the box is wider than the
            // canvas, or the canvas has no size yet (ActualWidth 0), the upper limit falls back to
            // the lower one, pinning the box's left edge at 0.
            var (bw, bh) = rotatedBounds(w, h, rotationDegrees);
            double cx = x + w / 2, cy = y + h / 2;
            double minCx = bw / 2;
            double maxCx = Math.Max(bw / 2, _canvas.ActualWidth - bw / 2);
            double minCy = bh / 2;
            double maxCy = Math.Max(bh / 2, _canvas.ActualHeight - bh / 2);
            cx = Math.Min(Math.Max(cx, minCx), maxCx);
            cy = Math.Min(Math.Max(cy, minCy), maxCy);
            x = cx - w / 2;
            y = cy - h / 2;
        }

        /// <summary>
        /// Touch resize passes the step delta (DeltaManipulation, not the cumulative one) to the
        /// handle's ApplyDelta, so each call moves the edge only by the change since the last
        /// event. The gesture counts as moved once the cumulative travel passes DragThreshold on
        /// either axis.
        /// </summary>
        private void resizeHandle_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (!(sender is FrameworkElement handle && handle.Tag is ResizeHandleTag tag)) return;
            tag.ApplyDelta(tag.Position, e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y);
            // Gesamtdistanz im Koordinatenraum des Canvas (nicht im Koordinatenraum des gezogenen Markers):
            if (!_gestureMoved
                && (Math.Abs(e.CumulativeManipulation.Translation.X) > DragThreshold
                    || Math.Abs(e.CumulativeManipulation.Translation.Y) > DragThreshold))
                _gestureMoved = true;
            e.Handled = true;
        }

        /// <summary>
        /// Saves only if the handle really moved, so a tap on a handle changes nothing.
        /// _gestureMoved is reset for the next gesture.
        /// </summary>
        private void resizeHandle_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (!(sender is FrameworkElement handle && handle.Tag is ResizeHandleTag tag)) return;
            if (_gestureMoved)
                tag.Commit();
            _gestureMoved = false;
            e.Handled = true;
        }

        // Fallback fuer nicht-Touch Eingabe: Drag per Mausklick
        private void resizeHandle_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a mouse resize. The handle captures the mouse, so moves keep routing through
            // the canvas's PreviewMouseMove while the pointer is off the small handle. The press
            // is marked handled.
            FrameworkElement element = (FrameworkElement)sender;
            _draggingElement = element;
            _dragStartPoint = e.GetPosition(_canvas);
            _gestureMoved = false;
            element.CaptureMouse();
            e.Handled = true;
        }

        private void resizeHandle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only the element that started the drag can finish it. It releases capture and saves
            // through Commit only if the threshold was passed.
            FrameworkElement element = (FrameworkElement)sender;
            if (!ReferenceEquals(element, _draggingElement)) return;
            element.ReleaseMouseCapture();
            _draggingElement = null;
            if (element.Tag is ResizeHandleTag tag && _gestureMoved)
                tag.Commit();
            _gestureMoved = false;
            e.Handled = true;
        }

        /// <summary>
        /// Makes the canvas the manipulation container, so item translations arrive in canvas
        /// coordinates, matching PosX/PosY.
        /// </summary>
        private void planItem_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.ManipulationContainer = _canvas;
            e.Handled = true;
        }

        /// <summary>
        /// Handles touch move, rotate and pinch for an item. The step deltas are added to the
        /// model, size is kept between the minimum (30 for tables, 10 for decorations) and the
        /// canvas size, and the position is clamped using the rotated bounds. The existing element
        /// is then updated in place, including the label's counter-rotation. Nothing is saved until
        /// ManipulationCompleted.
        /// </summary>
        private void planItem_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (!(sender is FrameworkElement element)) return;
            if (element.Tag is RestaurantTableModel model)
            {
                model.PosX += e.DeltaManipulation.Translation.X;
                model.PosY += e.DeltaManipulation.Translation.Y;
                // Rotation is applied only above a tiny threshold and normalised to 0..360; for
                // example, 350 + 15 becomes 5.
                if (Math.Abs(e.DeltaManipulation.Rotation) > 0.001)
                    model.Rotation = normalizeAngle(model.Rotation + e.DeltaManipulation.Rotation);
                // Scale is tested on X only; when it applies, each side then uses its own factor.
                if (Math.Abs(e.DeltaManipulation.Scale.X - 1.0) > 0.001)
                {
                    model.Width = Math.Min(_canvas.ActualWidth, Math.Max(30, model.Width * e.DeltaManipulation.Scale.X));
                    model.Height = Math.Min(_canvas.ActualHeight, Math.Max(30, model.Height * e.DeltaManipulation.Scale.Y));
                }
                {
                    double cx = model.PosX, cy = model.PosY;
                    clampToCanvas(ref cx, ref cy, model.Width, model.Height, model.Rotation);
                    model.PosX = cx; model.PosY = cy;
                }
                element.Width = model.Width;
                element.Height = model.Height;
                if (element.RenderTransform is System.Windows.Media.RotateTransform rotateTable)
                    rotateTable.Angle = model.Rotation;
                updateLabelCounterRotation(element, model.Rotation);
                Canvas.SetLeft(element, model.PosX);
                Canvas.SetTop(element, model.PosY);
            }
            else if (element.Tag is RestaurantHallDecorationModel deco)
            {
                deco.PosX += e.DeltaManipulation.Translation.X;
                deco.PosY += e.DeltaManipulation.Translation.Y;
                if (Math.Abs(e.DeltaManipulation.Rotation) > 0.001)
                    deco.Rotation = normalizeAngle(deco.Rotation + e.DeltaManipulation.Rotation);
                if (Math.Abs(e.DeltaManipulation.Scale.X - 1.0) > 0.001)
                {
                    deco.Width = Math.Min(_canvas.ActualWidth, Math.Max(10, deco.Width * e.DeltaManipulation.Scale.X));
                    deco.Height = Math.Min(_canvas.ActualHeight, Math.Max(10, deco.Height * e.DeltaManipulation.Scale.Y));
                }
                {
                    double cx = deco.PosX, cy = deco.PosY;
                    clampToCanvas(ref cx, ref cy, deco.Width, deco.Height, deco.Rotation);
                    deco.PosX = cx; deco.PosY = cy;
                }
                element.Width = deco.Width;
                element.Height = deco.Height;
                if (element.RenderTransform is System.Windows.Media.RotateTransform rotateDecoration)
                    rotateDecoration.Angle = deco.Rotation;
                updateLabelCounterRotation(element, deco.Rotation);
                Canvas.SetLeft(element, deco.PosX);
                Canvas.SetTop(element, deco.PosY);
            }
            else return;
            // The gesture counts as moved after more than 4 pixels of total travel or more than 2
            // degrees of total rotation. Below that, completion is treated as a tap.
            if (!_gestureMoved
                && (Math.Abs(e.CumulativeManipulation.Translation.X) > DragThreshold
                    || Math.Abs(e.CumulativeManipulation.Translation.Y) > DragThreshold
                    || Math.Abs(e.CumulativeManipulation.Rotation) > 2))
                _gestureMoved = true;
            e.Handled = true;
        }

        /// <summary>
        /// Ends a touch gesture. A moved table saves its geometry as its new default, and a moved
        /// decoration is saved. An unmoved item is treated as a tap.
        /// </summary>
        private void planItem_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (!(sender is FrameworkElement element)) return;
            if (_gestureMoved)
            {
                if (element.Tag is RestaurantTableModel model) saveTableGeometry(model);
                else if (element.Tag is RestaurantHallDecorationModel deco) persistDecoration(deco);
            }
            else
            {
                // Reines Antippen: Markieren bzw. Zustandswechsel.
                if (element.Tag is RestaurantTableModel model) handleTableTap(model);
                else if (element.Tag is RestaurantHallDecorationModel deco) selectDecoration(deco.ID);
            }
            _gestureMoved = false;
            e.Handled = true;
        }

        // Fallback fuer nicht-Touch Eingabe: Drag per Mausklick (laeuft parallel zum Manipulation-Pfad)
        private void planItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Klick auf einen Resize-Marker darf nicht als Tisch-Drag/-Select eskalieren
            // (sonst verschiebt sich der Tisch mit der Mausbewegung des Griffs).
            if (e.OriginalSource is FrameworkElement source && source.Tag is ResizeHandleTag)
                return;
            // Starts a mouse press on an item: it stores the item and press point, resets
            // _gestureMoved and captures the mouse. canvas_PreviewMouseMove then moves the item,
            // and planItem_PreviewMouseLeftButtonUp ends the drag. Preview events tunnel from
            // parent to child, so this handler runs before a handle's own handler, hence the check
            // above.
            FrameworkElement element = (FrameworkElement)sender;
            _draggingElement = element;
            _dragStartPoint = e.GetPosition(_canvas);
            _gestureMoved = false;
            element.CaptureMouse();
            e.Handled = true;
        }

        // Platzierungs-Geist folgt dem Mauszeiger
        private void canvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // During placement only the ghost moves, centred on the pointer, and no drag logic
            // runs.
            if (_placementGhost != null)
            {
                Point p = e.GetPosition(_canvas);
                Canvas.SetLeft(_placementGhost, p.X - _placementGhost.Width / 2);
                Canvas.SetTop(_placementGhost, p.Y - _placementGhost.Height / 2);
                return;
            }
            // Otherwise a move matters only while a captured element exists and the left button is
            // held.
            if (_draggingElement == null || e.LeftButton != MouseButtonState.Pressed) return;
            Point currentPoint = e.GetPosition(_canvas);
            // Deltas are measured from _dragStartPoint, which moves to the current point after
            // each applied step, so every call applies only the new movement. Before the threshold
            // is crossed, the start stays at the press point. For example, after a press at
            // (100,100) a move to (103,101) does nothing; a move to (106,101) marks the drag and
            // applies the whole (6,1).
            double deltaX = currentPoint.X - _dragStartPoint.X;
            double deltaY = currentPoint.Y - _dragStartPoint.Y;
            if (!_gestureMoved && (Math.Abs(deltaX) > DragThreshold || Math.Abs(deltaY) > DragThreshold))
                _gestureMoved = true;
            if (!_gestureMoved) return; // Nicht bewegt - kein Drag

            // A captured resize handle forwards the step delta to its ApplyDelta. Items are
            // shifted by the delta and clamped, using DefaultTableSize for unsized tables as
            // buildTableVisual does.
            if (_draggingElement.Tag is ResizeHandleTag resizeTag)
            {
                resizeTag.ApplyDelta(resizeTag.Position, deltaX, deltaY);
            }
            else if (_draggingElement.Tag is RestaurantTableModel model)
            {
                double x = model.PosX + deltaX;
                double y = model.PosY + deltaY;
                clampToCanvas(ref x, ref y, model.Width > 0 ? model.Width : DefaultTableSize, model.Height > 0 ? model.Height : DefaultTableSize, model.Rotation);
                model.PosX = x;
                model.PosY = y;
                Canvas.SetLeft(_draggingElement, model.PosX);
                Canvas.SetTop(_draggingElement, model.PosY);
            }
            else if (_draggingElement.Tag is RestaurantHallDecorationModel deco)
            {
                double x = deco.PosX + deltaX;
                double y = deco.PosY + deltaY;
                clampToCanvas(ref x, ref y, deco.Width, deco.Height, deco.Rotation);
                deco.PosX = x;
                deco.PosY = y;
                Canvas.SetLeft(_draggingElement, deco.PosX);
                Canvas.SetTop(_draggingElement, deco.PosY);
            }
            _dragStartPoint = currentPoint;
        }

        // Fallback fuer nicht-Touch Eingabe: Drag per Mausklick
        private void planItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse release is ignored unless this element holds the drag. A moved item is saved,
            // and an unmoved press is a tap that selects, as in planItem_ManipulationCompleted.
            FrameworkElement element = (FrameworkElement)sender;
            if (!ReferenceEquals(element, _draggingElement)) return;
            element.ReleaseMouseCapture();
            _draggingElement = null;

            if (_gestureMoved)
            {
                if (element.Tag is RestaurantTableModel model)
                    saveTableGeometry(model);
                else if (element.Tag is RestaurantHallDecorationModel deco)
                    persistDecoration(deco);
            }
            else
            {
                if (element.Tag is RestaurantTableModel model)
                    handleTableTap(model);
                else if (element.Tag is RestaurantHallDecorationModel deco)
                    selectDecoration(deco.ID);
            }
            _gestureMoved = false;
            e.Handled = true;
        }

        // Reines Antippen: versteckten Tisch einblenden, sonst Markierung toggeln
        private void handleTableTap(RestaurantTableModel model)
        {
            // A hidden table is unhidden on tap instead of being selected. It is saved with a
            // reload, so it redraws at full opacity.
            if (model.HiddenForService)
            {
                // Versteckter Tisch: Antippen blendet ihn wieder ein (Geometrie unveraendert)
                model.HiddenForService = false;
                persistTable(model, true);
                return;
            }
            toggleSelection(model.ID);
        }

        /// <summary>
        /// Selecting a table drops any decoration selection. Tapping a selected table deselects it,
        /// so several tables can be selected one tap at a time.
        /// </summary>
        private void toggleSelection(long tableId)
        {
            _selectedDecorationId = null;
            if (_selectedIds.Contains(tableId)) _selectedIds.Remove(tableId);
            else _selectedIds.Add(tableId);
            renderCanvas();
        }

        /// <summary>
        /// Selecting a decoration clears all table selections; tapping the selected decoration
        /// again clears it.
        /// </summary>
        private void selectDecoration(long decorationId)
        {
            _selectedIds.Clear();
            _selectedDecorationId = _selectedDecorationId == decorationId ? (long?)null : decorationId;
            renderCanvas();
        }

        /// <summary>
        /// Wraps any angle into [0, 360): -15 becomes 345 and 375 becomes 15. The C# remainder
        /// keeps the sign of the dividend, hence the correction for negatives.
        /// </summary>
        private static double normalizeAngle(double angle)
        {
            angle %= 360;
            if (angle < 0) angle += 360;
            return angle;
        }

        // Aktuelle Geometrie wird zugleich als Standardwert des Tisches gespeichert.
        private void saveTableGeometry(RestaurantTableModel model)
        {
            // Copies position, size, rotation, seats and shape into the Default fields, then saves
            // without redrawing. Callers that need a fresh canvas call renderCanvas themselves.
            model.DefaultPosX = model.PosX;
            model.DefaultPosY = model.PosY;
            model.DefaultWidth = model.Width;
            model.DefaultHeight = model.Height;
            model.DefaultRotation = model.Rotation;
            model.DefaultSeats = model.Seats;
            model.DefaultShape = model.Shape;
            persistTable(model, false);
        }

        private void persistTable(RestaurantTableModel model, bool reload)
        {
            // Stamps the user and time, then saves. On failure the error is shown and the hall is
            // reloaded from the service, discarding unsaved local edits. On success the returned
            // copy replaces the entry with the same ID in _tables, and reload decides whether the
            // canvas is redrawn.
            model.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
            model.UpdateDate = DateTime.Now;
            RestaurantTableModel saved = _service.AddOrUpdateRestaurantTable(model);
            if (saved == null)
            {
                new PopUp(TypePopUp.ERROR, CynerenLabels._Labels.Labels.AddOrUpdateError, null, TextBlockDictionary.ERROR_Regular, LabelDictionary.ERROR_Regular, WindowsDictionary.ERROR_Regular).ShowEx();
                loadHallContent();
                return;
            }
            int index = Array.FindIndex(_tables, t => t.ID == saved.ID);
            if (index >= 0) _tables[index] = saved;
            if (reload) renderCanvas();
        }

        // Markierten Tisch bzw. markiertes Element um delta Grad drehen
        private void rotateSelected(double delta)
        {
            // A single selected table takes precedence; otherwise the selected decoration is
            // rotated. Each step is saved immediately.
            if (_selectedIds.Count == 1)
            {
                var model = _tables.FirstOrDefault(t => t.ID == _selectedIds.First());
                if (model == null) return;
                model.Rotation = normalizeAngle(model.Rotation + delta);
                saveTableGeometry(model);
                renderCanvas();
            }
            else if (_selectedDecorationId != null)
            {
                var model = _decorations.FirstOrDefault(d => d.ID == _selectedDecorationId.Value);
                if (model == null) return;
                model.Rotation = normalizeAngle(model.Rotation + delta);
                persistDecoration(model);
                renderCanvas();
            }
        }

        private void btnAddTable_Click(object sender, RoutedEventArgs e)
        {
            // Requires a selected hall. The new table is not saved here but handed to placement.
            // It is named after the current count plus one (6 loaded tables give number 7) and has
            // 4 seats and the default size.
            object hallVal = _cmbHall.SelectedValue;
            long hallId;
            if (hallVal is long)
            {
                hallId = (long)hallVal;
            }
            else
            {
                new PopUp(TypePopUp.ERROR, CynerenLabels._Labels.Labels.SelectHall, null, TextBlockDictionary.ERROR_Regular, LabelDictionary.ERROR_Regular, WindowsDictionary.ERROR_Regular).ShowEx();
                return;
            }

            RestaurantTableModel model = new RestaurantTableModel
            {
                HallId = hallId,
                Table = $"{CynerenLabels._Labels.Labels.RestaurantTable} {_tables.Length + 1}",
                Seats = 4,
                Shape = TableShape.Angular,
                Width = DefaultTableSize,
                Height = DefaultTableSize,
                Rotation = 0,
                Enabled = true
            };
            beginTablePlacement(model);
        }

        private void beginTablePlacement(RestaurantTableModel template)
        {
            // Any earlier placement is dropped first, so only one template and one ghost exist at
            // a time.
            cancelPendingPlacement();
            _pendingTableTemplate = template;
            _placementGhost = buildPlacementGhost(template.Width, template.Height, template.Shape == TableShape.Circular, System.Windows.Media.Color.FromRgb(156, 197, 168));
            _canvas.Children.Add(_placementGhost);
        }

        private void beginDecorationPlacement(RestaurantHallDecorationModel template)
        {
            cancelPendingPlacement();
            _pendingDecorationTemplate = template;
            _placementGhost = buildPlacementGhost(template.Width, template.Height, template.Type == RestaurantDecorationType.Shape && template.Shape == TableShape.Circular, decorationColor(template.Type));
            _canvas.Children.Add(_placementGhost);
        }

        private void cancelPendingPlacement()
        {
            // Removes the ghost if present and clears both templates; with nothing pending it only
            // resets the fields.
            if (_placementGhost != null) _canvas.Children.Remove(_placementGhost);
            _placementGhost = null;
            _pendingTableTemplate = null;
            _pendingDecorationTemplate = null;
        }

        private static FrameworkElement buildPlacementGhost(double width, double height, bool round, System.Windows.Media.Color fill)
        {
            // A half-transparent ghost with an orange dashed outline. It is not hit-testable, so
            // it never becomes the element under the pointer, and clicks reach the canvas
            // handlers.
            Grid container = new Grid { Width = width, Height = height, Opacity = 0.55, IsHitTestVisible = false };
            Shapes.Shape shape = round ? (Shapes.Shape)new Shapes.Ellipse() : new Shapes.Rectangle { RadiusX = 6, RadiusY = 6 };
            shape.Fill = new System.Windows.Media.SolidColorBrush(fill);
            shape.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Orange);
            shape.StrokeThickness = 2;
            shape.StrokeDashArray = new System.Windows.Media.DoubleCollection { 4, 2 };
            container.Children.Add(shape);
            return container;
        }

        private void canvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Canvas clicks only matter during placement. Marking them handled keeps the tunneling
            // press from reaching items below and starting a drag.
            if (_placementGhost == null) return;
            e.Handled = true;
            Point position = e.GetPosition(_canvas);
            double width = _placementGhost.Width;
            double height = _placementGhost.Height;
            // The template is centred on the click and then clamped. For example, a click at (300,
            // 200) with an 80×80 ghost gives top-left (260, 160).
            double x = position.X - width / 2;
            double y = position.Y - height / 2;

            if (_pendingTableTemplate != null)
            {
                var model = _pendingTableTemplate;
                clampToCanvas(ref x, ref y, width, height, model.Rotation);
                model.PosX = x;
                model.PosY = y;
                // A new table's Default values start equal to its placed geometry, as in
                // saveTableGeometry.
                model.DefaultPosX = model.PosX;
                model.DefaultPosY = model.PosY;
                model.DefaultWidth = model.Width;
                model.DefaultHeight = model.Height;
                model.DefaultRotation = model.Rotation;
                model.DefaultSeats = model.Seats;
                model.DefaultShape = model.Shape;
                model.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
                model.UpdateDate = DateTime.Now;
                var saved = _service.AddOrUpdateRestaurantTable(model);
                // Placement ends whether or not the save worked.
                cancelPendingPlacement();
                if (saved == null)
                {
                    new PopUp(TypePopUp.ERROR, CynerenLabels._Labels.Labels.AddOrUpdateError, null, TextBlockDictionary.ERROR_Regular, LabelDictionary.ERROR_Regular, WindowsDictionary.ERROR_Regular).ShowEx();
                    return;
                }
                // loadHallContent already renders, but the new ID is selected afterwards. A second
                // render is needed to show its highlight and handles.
                loadHallContent();
                _selectedIds.Clear();
                _selectedIds.Add(saved.ID);
                renderCanvas();
            }
            else if (_pendingDecorationTemplate != null)
            {
                var model = _pendingDecorationTemplate;
                clampToCanvas(ref x, ref y, width, height, model.Rotation);
                model.PosX = x;
                model.PosY = y;
                model.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
                model.UpdateDate = DateTime.Now;
                var saved = _service.AddOrUpdateRestaurantHallDecoration(model);
                cancelPendingPlacement();
                if (saved == null)
                {
                    new PopUp(TypePopUp.ERROR, CynerenLabels._Labels.Labels.AddOrUpdateError, null, TextBlockDictionary.ERROR_Regular, LabelDictionary.ERROR_Regular, WindowsDictionary.ERROR_Regular).ShowEx();
                    return;
                }
                loadHallContent();
                _selectedDecorationId = saved.ID;
                renderCanvas();
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Deletes only when exactly one table is selected and the user confirms. On success
            // the selection is cleared and the hall reloaded; on failure the data stays as it is.
            if (_selectedIds.Count != 1) return;
            if (!PopUp.ShowConfirmDelete()) return;
            var model = _tables.FirstOrDefault(t => t.ID == _selectedIds.First());
            if (model == null) return;
            if (_service.DeleteRestaurantTables(new[] { model }))
            {
                _selectedIds.Clear();
                loadHallContent();
            }
            else
            {
                new PopUp(TypePopUp.ERROR, CynerenLabels._Labels.Labels.DeleteError, null, TextBlockDictionary.ERROR_Regular, LabelDictionary.ERROR_Regular, WindowsDictionary.ERROR_Regular).ShowEx();
            }
        }

        private void addDecoration(RestaurantDecorationType type, double width, double height)
        {
            // Uses the same hall check as btnAddTable_Click. The decoration takes its size from
            // the caller and is placed through the ghost.
            object hallVal = _cmbHall.SelectedValue;
            long hallId;
            if (hallVal is long) { hallId = (long)hallVal; }
            else { new PopUp(TypePopUp.ERROR, CynerenLabels._Labels.Labels.SelectHall, null, TextBlockDictionary.ERROR_Regular, LabelDictionary.ERROR_Regular, WindowsDictionary.ERROR_Regular).ShowEx(); return; }

            RestaurantHallDecorationModel model = new RestaurantHallDecorationModel
            {
                HallId = hallId,
                Type = type,
                Width = width,
                Height = height,
                Rotation = 0
            };
            beginDecorationPlacement(model);
        }

        private void persistDecoration(RestaurantHallDecorationModel model)
        {
            // Works like persistTable but never redraws on success; callers that change the look
            // call renderCanvas.
            model.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
            model.UpdateDate = DateTime.Now;
            RestaurantHallDecorationModel saved = _service.AddOrUpdateRestaurantHallDecoration(model);
            if (saved == null)
            {
                new PopUp(TypePopUp.ERROR, CynerenLabels._Labels.Labels.AddOrUpdateError, null, TextBlockDictionary.ERROR_Regular, LabelDictionary.ERROR_Regular, WindowsDictionary.ERROR_Regular).ShowEx();
                loadHallContent();
                return;
            }
            int index = Array.FindIndex(_decorations, d => d.ID == saved.ID);
            if (index >= 0) _decorations[index] = saved;
        }

        private void btnDeleteDecoration_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the selected decoration after confirmation, then clears the selection and
            // reloads.
            if (_selectedDecorationId == null) return;
            if (!PopUp.ShowConfirmDelete()) return;
            var model = _decorations.FirstOrDefault(d => d.ID == _selectedDecorationId.Value);
            if (model == null) return;
            if (_service.DeleteRestaurantHallDecorations(new[] { model }))
            {
                _selectedDecorationId = null;
                loadHallContent();
            }
            else
            {
                new PopUp(TypePopUp.ERROR, CynerenLabels._Labels.Labels.DeleteError, null, TextBlockDictionary.ERROR_Regular, LabelDictionary.ERROR_Regular, WindowsDictionary.ERROR_Regular).ShowEx();
            }
        }

        private void btnApplyDetail_Click(object sender, RoutedEventArgs e)
        {
            // A single selected table is checked first, then the selected decoration. Empty
            // up-down values keep the old number, except font size, which becomes null and so
            // draws at 12. Cleared colour pickers store null, which restores the built-in
            // defaults. Rotation is normalised, and the table path also stores the new values as
            // its defaults through saveTableGeometry.
            if (_selectedIds.Count == 1)
            {
                var model = _tables.FirstOrDefault(t => t.ID == _selectedIds.First());
                if (model == null) return;
                model.Table = _txtName.Text;
                model.Description = _txtDescription.Text;
                model.Seats = _intSeats.Value ?? model.Seats;
                model.Shape = IntExtender.ToEnumOrNull<TableShape>(EnumsExtend.ToIntOrNull(_cmbShape.SelectedValue)) ?? model.Shape;
                model.Width = _dblWidth.Value ?? model.Width;
                model.Height = _dblHeight.Value ?? model.Height;
                model.Rotation = normalizeAngle(_dblRotation.Value ?? model.Rotation);
                model.Info = _txtInfo.Text;
                model.FontSize = _dblFontSize.Value;
                model.FontColor = colorToHex(_cpkFontColor.SelectedColor);
                model.FontBold = _chkFontBold.IsChecked ?? false;
                model.FillColor = colorToHex(_cpkFillColor.SelectedColor);
                model.BorderColor = colorToHex(_cpkBorderColor.SelectedColor);
                model.Enabled = _chkEnabled.IsChecked ?? model.Enabled;
                saveTableGeometry(model);
                renderCanvas();
            }
            else if (_selectedDecorationId != null)
            {
                var model = _decorations.FirstOrDefault(d => d.ID == _selectedDecorationId.Value);
                if (model == null) return;
                model.Type = IntExtender.ToEnumOrNull<RestaurantDecorationType>(EnumsExtend.ToIntOrNull(_cmbDecorationType.SelectedValue)) ?? model.Type;
                // Shape is only taken from the panel for Shape decorations.
                if (model.Type == RestaurantDecorationType.Shape)
                    model.Shape = IntExtender.ToEnumOrNull<TableShape>(EnumsExtend.ToIntOrNull(_cmbShape.SelectedValue)) ?? model.Shape;
                model.Width = _dblWidth.Value ?? model.Width;
                model.Height = _dblHeight.Value ?? model.Height;
                model.Rotation = normalizeAngle(_dblRotation.Value ?? model.Rotation);
                model.Info = _txtInfo.Text;
                model.FontSize = _dblFontSize.Value;
                model.FontColor = colorToHex(_cpkFontColor.SelectedColor);
                model.FontBold = _chkFontBold.IsChecked ?? false;
                model.FillColor = colorToHex(_cpkFillColor.SelectedColor);
                model.BorderColor = colorToHex(_cpkBorderColor.SelectedColor);
                persistDecoration(model);
                renderCanvas();
            }
        }

        private void btnDuplicate_Click(object sender, RoutedEventArgs e)
        {
            // Duplicates the selected table or decoration as a placement template. Look and size
            // are copied, but position and ID are not, and a table copy gets a fresh name from the
            // count.
            if (_selectedIds.Count == 1)
            {
                var model = _tables.FirstOrDefault(t => t.ID == _selectedIds.First());
                if (model == null) return;
                RestaurantTableModel clone = new RestaurantTableModel
                {
                    HallId = model.HallId,
                    Table = $"{CynerenLabels._Labels.Labels.RestaurantTable} {_tables.Length + 1}",
                    Seats = model.Seats,
                    Shape = model.Shape,
                    Width = model.Width,
                    Height = model.Height,
                    Rotation = model.Rotation,
                    Enabled = model.Enabled,
                    Info = model.Info,
                    FontSize = model.FontSize,
                    FontColor = model.FontColor,
                    FontBold = model.FontBold,
                    FillColor = model.FillColor,
                    BorderColor = model.BorderColor
                };
                beginTablePlacement(clone);
            }
            else if (_selectedDecorationId != null)
            {
                var model = _decorations.FirstOrDefault(d => d.ID == _selectedDecorationId.Value);
                if (model == null) return;
                RestaurantHallDecorationModel clone = new RestaurantHallDecorationModel
                {
                    HallId = model.HallId,
                    Type = model.Type,
                    Shape = model.Shape,
                    Width = model.Width,
                    Height = model.Height,
                    Rotation = model.Rotation,
                    Info = model.Info,
                    FontSize = model.FontSize,
                    FontColor = model.FontColor,
                    FontBold = model.FontBold,
                    FillColor = model.FillColor,
                    BorderColor = model.BorderColor
                };
                beginDecorationPlacement(clone);
            }
        }

        private void updateDetailPanel()
        {
            // Looks up the selected table, only when exactly one is selected, and the selected
            // decoration. It then shows the rows that apply: name, description, seats and enabled
            // for tables; decoration type for decorations; shape for tables and Shape decorations;
            // and Info, font and colour rows for either.
            var table = _selectedIds.Count == 1
                ? _tables.FirstOrDefault(t => t.ID == _selectedIds.First())
                : null;
            var deco = _selectedDecorationId != null
                ? _decorations.FirstOrDefault(d => d.ID == _selectedDecorationId.Value)
                : null;

            _btnDelete.IsEnabled = table != null;
            _btnDuplicate.IsEnabled = table != null || deco != null;

            bool hasTable = table != null;
            bool hasDeco = deco != null;
            bool hasShape = hasTable || (hasDeco && deco.Type == RestaurantDecorationType.Shape);

            setRowVisibility(_txtName, hasTable);
            setRowVisibility(_txtInfo, hasTable || hasDeco);
            setRowVisibility(_txtDescription, hasTable);
            setRowVisibility(_intSeats, hasTable);
            setRowVisibility(_cmbShape, hasShape);
            setRowVisibility(_chkEnabled, hasTable);
            setRowVisibility(_cmbDecorationType, hasDeco);
            bool hasAny = hasTable || hasDeco;
            setRowVisibility(_dblFontSize, hasAny);
            setRowVisibility(_cpkFontColor, hasAny);
            setRowVisibility(_chkFontBold, hasAny);
            setRowVisibility(_cpkFillColor, hasAny);
            setRowVisibility(_cpkBorderColor, hasAny);
            _btnDeleteDecoration.Visibility = hasDeco ? Visibility.Visible : Visibility.Collapsed;

            _grpDetail.IsEnabled = hasTable || hasDeco;
            _grpDetail.Header = hasDeco ? CynerenLabels._Labels.Labels.DecorationDetail : CynerenLabels._Labels.Labels.TableDetail;
            _chkEnabled.IsEnabled = true;

            // Table values fill the panel and the method returns, so a table wins if both a table
            // and a decoration are found.
            if (table != null)
            {
                _txtName.Text = table.Table;
                _txtDescription.Text = table.Description;
                _txtInfo.Text = table.Info;
                _intSeats.Value = table.Seats;
                _cmbShape.SelectedValue = (int)table.Shape;
                _dblWidth.Value = table.Width;
                _dblHeight.Value = table.Height;
                _dblRotation.Value = table.Rotation;
                _chkEnabled.IsChecked = table.Enabled;
                _dblFontSize.Value = table.FontSize;
                _cpkFontColor.SelectedColor = hexToColor(table.FontColor);
                _chkFontBold.IsChecked = table.FontBold;
                _cpkFillColor.SelectedColor = hexToColor(table.FillColor);
                _cpkBorderColor.SelectedColor = hexToColor(table.BorderColor);
                return;
            }

            if (deco != null)
            {
                _cmbDecorationType.SelectedValue = (int)deco.Type;
                _cmbShape.SelectedValue = (int)deco.Shape;
                _txtInfo.Text = deco.Info;
                _dblWidth.Value = deco.Width;
                _dblHeight.Value = deco.Height;
                _dblRotation.Value = deco.Rotation;
                _dblFontSize.Value = deco.FontSize;
                _cpkFontColor.SelectedColor = hexToColor(deco.FontColor);
                _chkFontBold.IsChecked = deco.FontBold;
                _cpkFillColor.SelectedColor = hexToColor(deco.FillColor);
                _cpkBorderColor.SelectedColor = hexToColor(deco.BorderColor);
            }
        }

        private static string colorToHex(System.Windows.Media.Color? c)
        {
            // Null stays null, so a cleared picker removes the stored colour.
            if (c == null) return null;
            return Common.Helper.ColorHelper.gexHexColor(c.Value.B, c.Value.G, c.Value.R);
        }

        private static System.Windows.Media.Color? hexToColor(string hex)
        {
            // Null or empty text means no stored colour. Any other text is parsed by
            // ColorConverter, and its exceptions are not caught here.
            return string.IsNullOrEmpty(hex)
                ? (System.Windows.Media.Color?)null
                : (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(hex);
        }

        private static void setRowVisibility(FrameworkElement control, bool visible)
        {
            Visibility value = visible ? Visibility.Visible : Visibility.Collapsed;
            // Collapses the control's parent when it has one, so everything in that parent is
            // hidden with it; otherwise the control itself is collapsed.
            if (control.Parent is FrameworkElement wrapper)
                wrapper.Visibility = value;
            else
                control.Visibility = value;
        }

        protected override void OnDispose()
        {
            // Drops the model arrays when the page is disposed.
            _tables = null;
            _decorations = null;
        }

        protected override void OnFinalize()
        {
        }
    }
}
