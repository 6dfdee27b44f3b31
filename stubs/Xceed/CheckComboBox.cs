// Stands in for Xceed.Wpf.Toolkit.CheckComboBox of the Xceed WPF Toolkit (not served by NuGet for
// this target): a drop-down list whose items are picked with check boxes.

using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A drop-down list of check boxes, one per item; any number of items may be checked. The
    /// checked items are <see cref="SelectedItems"/> (changing that list checks and unchecks the
    /// boxes), and the closed box shows their texts separated by commas.
    /// </summary>
    public class CheckComboBox : ItemsControl
    {
        #region Fields

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(CheckComboBox), new PropertyMetadata(""));

        private readonly ObservableCollection<object> _selectedItems = new ObservableCollection<object>();

        // True while the boxes are being set from SelectedItems, so their events do not change it.
        private bool _syncing;

        #endregion Fields

        #region Constructors

        public CheckComboBox()
        {
            _selectedItems.CollectionChanged += selectedItemsChanged;
            Template = buildTemplate();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The checked items.
        /// </summary>
        public IList SelectedItems
        {
            get { return _selectedItems; }
        }

        /// <summary>
        /// The texts of the checked items, separated by commas.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            private set { SetValue(TextProperty, value); }
        }

        #endregion Properties

        #region Public

        /// <summary>
        /// Checks every item.
        /// </summary>
        public void SelectAll()
        {
            _selectedItems.Clear();
            foreach (object item in Items)
                _selectedItems.Add(item);
        }

        /// <summary>
        /// Unchecks every item.
        /// </summary>
        public void UnSelectAll()
        {
            _selectedItems.Clear();
        }

        #endregion Public

        #region ItemsControl override

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // While the list is open the header does not take the mouse, so a click on it only
            // closes the list (the popup closes on any click outside it) instead of reopening it.
            ToggleButton toggle = GetTemplateChild("PART_Toggle") as ToggleButton;
            Popup popup = GetTemplateChild("PART_Popup") as Popup;
            if (toggle != null && popup != null)
            {
                popup.Opened += (sender, e) => toggle.IsHitTestVisible = false;
                popup.Closed += (sender, e) => toggle.IsHitTestVisible = true;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CheckBox { Margin = new Thickness(4, 2, 4, 2) };
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CheckBox;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            CheckBox checkBox = (CheckBox)element;
            checkBox.IsChecked = _selectedItems.Contains(item);
            checkBox.Checked += checkBoxChanged;
            checkBox.Unchecked += checkBoxChanged;
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            CheckBox checkBox = (CheckBox)element;
            checkBox.Checked -= checkBoxChanged;
            checkBox.Unchecked -= checkBoxChanged;

            base.ClearContainerForItemOverride(element, item);
        }

        #endregion ItemsControl override

        #region Private

        private void checkBoxChanged(object sender, RoutedEventArgs e)
        {
            if (_syncing)
                return;

            object item = ItemContainerGenerator.ItemFromContainer((CheckBox)sender);
            if (((CheckBox)sender).IsChecked == true)
            {
                if (!_selectedItems.Contains(item))
                    _selectedItems.Add(item);
            }
            else
                _selectedItems.Remove(item);
        }

        private void selectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _syncing = true;
            try
            {
                foreach (object item in Items)
                {
                    if (ItemContainerGenerator.ContainerFromItem(item) is CheckBox checkBox)
                        checkBox.IsChecked = _selectedItems.Contains(item);
                }
            }
            finally
            {
                _syncing = false;
            }

            Text = string.Join(", ", _selectedItems.Select(displayText));
        }

        private string displayText(object item)
        {
            if (item == null)
                return "";
            if (string.IsNullOrEmpty(DisplayMemberPath))
                return item.ToString();
            return item.GetType().GetProperty(DisplayMemberPath)?.GetValue(item)?.ToString() ?? "";
        }

        /// <summary>
        /// A header button showing <see cref="Text"/> that opens a popup with the check boxes.
        /// </summary>
        private static ControlTemplate buildTemplate()
        {
            FrameworkElementFactory toggle = new FrameworkElementFactory(typeof(ToggleButton), "PART_Toggle");
            toggle.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            toggle.SetValue(Control.PaddingProperty, new Thickness(4, 2, 4, 2));
            toggle.SetValue(FrameworkElement.MinHeightProperty, 24.0);
            toggle.SetBinding(ContentControl.ContentProperty, new Binding(nameof(Text)) { RelativeSource = RelativeSource.TemplatedParent });

            FrameworkElementFactory items = new FrameworkElementFactory(typeof(ItemsPresenter));

            FrameworkElementFactory scroll = new FrameworkElementFactory(typeof(ScrollViewer));
            scroll.SetValue(FrameworkElement.MaxHeightProperty, 300.0);
            scroll.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scroll.AppendChild(items);

            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, Brushes.White);
            border.SetValue(Border.BorderBrushProperty, Brushes.Gray);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.SetBinding(FrameworkElement.MinWidthProperty, new Binding(nameof(ActualWidth)) { RelativeSource = RelativeSource.TemplatedParent });
            border.AppendChild(scroll);

            FrameworkElementFactory popup = new FrameworkElementFactory(typeof(Popup), "PART_Popup");
            popup.SetValue(Popup.StaysOpenProperty, false);
            popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
            popup.SetBinding(Popup.PlacementTargetProperty, new Binding { ElementName = "PART_Toggle" });
            popup.SetBinding(Popup.IsOpenProperty, new Binding(nameof(ToggleButton.IsChecked)) { ElementName = "PART_Toggle", Mode = BindingMode.TwoWay });
            popup.AppendChild(border);

            FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
            grid.AppendChild(toggle);
            grid.AppendChild(popup);

            return new ControlTemplate(typeof(CheckComboBox)) { VisualTree = grid };
        }

        #endregion Private
    }
}
