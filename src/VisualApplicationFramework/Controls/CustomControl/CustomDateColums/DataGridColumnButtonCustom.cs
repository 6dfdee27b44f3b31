using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// Column of image buttons, one per row (edit, delete...). A click makes the button's row the
    /// grid's current row and then raises OnClick, so the handler reads the row from the grid's
    /// SelectedItem (or a repeater's CurrentItem).
    /// </summary>
    public class DataGridColumnButtonCustom : DataGridColumn
    {
        #region Events

        public delegate void OnClickEvent(object sender, RoutedEventArgs e);

        /// <summary>
        /// A button of the column was clicked; sender is the button, its DataContext the row.
        /// </summary>
        public event OnClickEvent OnClick;

        #endregion Events

        #region Members

        private readonly ImageSource _image;
        private readonly Style _buttonStyle;
        private readonly string _bindingPath;
        private readonly DependencyProperty _bindingProperty;
        private readonly IValueConverter _converter;
        private readonly object _converterParameter;
        private readonly string _toolTip;

        #endregion Members

        #region Constructors

        /// <param name="image">Image of the buttons (PNG... bytes).</param>
        /// <param name="width">Column width.</param>
        /// <param name="buttonDictionary">Style of the buttons; default is the plain look.</param>
        /// <param name="visible">True shows the button on every row; false only on the current
        /// row and the row under the mouse.</param>
        /// <param name="bindingPath">A property of the row that <paramref name="bindingProperty"/> of each button is bound to
        /// (e.g. its Visibility to a bool of the row, through <paramref name="converter"/>); null or empty for none.</param>
        /// <param name="bindingProperty">The property of the buttons bound to <paramref name="bindingPath"/>.</param>
        /// <param name="converter">Converts the row's value for the button; null for none.</param>
        /// <param name="converterParameter">The parameter handed to <paramref name="converter"/>.</param>
        /// <param name="toolTip">Tooltip of the buttons; null or empty for none.</param>
        /// <param name="minWidth">The narrowest the column gets; 0 for the grid's default.</param>
        public DataGridColumnButtonCustom(byte[] image, DataGridLength width, ButtonDictionary buttonDictionary = default, bool visible = false,
            string bindingPath = null, DependencyProperty bindingProperty = null, IValueConverter converter = null, object converterParameter = null,
            string toolTip = "", int minWidth = 0)
        {
            _image = ImageSourceFactory.FromBytes(image);
            _bindingPath = bindingPath;
            _bindingProperty = bindingProperty;
            _converter = converter;
            _converterParameter = converterParameter;
            _toolTip = toolTip;
            Width = width;
            if (minWidth > 0)
                MinWidth = minWidth;
            IsReadOnly = true;
            CanUserSort = false;
            CanUserReorder = false;

            _buttonStyle = CiD.GetStyle(buttonDictionary);
            if (!visible)
            {
                Style style = new Style(typeof(Button), _buttonStyle);
                style.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Hidden));
                style.Triggers.Add(rowTrigger(nameof(DataGridRow.IsSelected)));
                style.Triggers.Add(rowTrigger(nameof(DataGridRow.IsMouseOver)));
                style.Seal();
                _buttonStyle = style;
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The model of the rows' buttons: a binding set on it (e.g. of Visibility to the page's
        /// record) is set on every row's button too.
        /// </summary>
        public Button ButtonElement { get; } = new Button();

        #endregion Properties

        #region DataGridColumn override

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            Button button = new Button
            {
                Content = new Image { Source = _image, Width = 20, Height = 20, Stretch = Stretch.Uniform },
                Focusable = false,
            };
            if (_buttonStyle != null)
                button.Style = _buttonStyle;
            if (!string.IsNullOrEmpty(_toolTip))
                button.ToolTip = _toolTip;
            // A local binding wins over the style's setters and triggers.
            if (!string.IsNullOrEmpty(_bindingPath) && _bindingProperty != null)
                button.SetBinding(_bindingProperty, new Binding(_bindingPath) { Converter = _converter, ConverterParameter = _converterParameter });
            LocalValueEnumerator local = ButtonElement.GetLocalValueEnumerator();
            while (local.MoveNext())
            {
                BindingBase binding = BindingOperations.GetBindingBase(ButtonElement, local.Current.Property);
                if (binding != null)
                    button.SetBinding(local.Current.Property, binding);
            }
            button.Click += buttonClick;
            return button;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }

        #endregion DataGridColumn override

        #region Private

        /// <summary>
        /// Shows the button while the given bool property of its row is true.
        /// </summary>
        private static DataTrigger rowTrigger(string rowProperty)
        {
            DataTrigger trigger = new DataTrigger
            {
                Binding = new Binding(rowProperty) { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1) },
                Value = true,
            };
            trigger.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Visible));
            return trigger;
        }

        private void buttonClick(object sender, RoutedEventArgs e)
        {
            if (DataGridOwner != null)
                DataGridOwner.SelectedItem = ((FrameworkElement)sender).DataContext;

            OnClick?.Invoke(sender, e);
        }

        #endregion Private
    }
}
