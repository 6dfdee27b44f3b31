// Stands in for Xceed.Wpf.Toolkit.Primitives.UpDownBase<T> of the Xceed WPF Toolkit (not served
// by NuGet for this target): the base of the up/down boxes, a text box with up and down buttons
// editing a Value.

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>
    /// A text box with up and down buttons that edits <see cref="Value"/>. Typing updates Value as
    /// soon as the text reads as a value (an empty text gives the empty value); the buttons and
    /// the Up and Down keys step it. When the box loses the focus the text is rewritten from Value.
    /// </summary>
    public abstract class UpDownBase<T> : ContentControl
    {
        #region Fields

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(T), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onValueChanged));

        private readonly TextBox _textBox;
        private readonly RepeatButton _btnUp;
        private readonly RepeatButton _btnDown;
        private readonly TextBlock _watermark;

        // True while Value is being set from the typed text, so the text is not rewritten under
        // the user's cursor.
        private bool _valueFromText;

        #endregion Fields

        #region Constructors

        protected UpDownBase()
        {
            Focusable = false;
            IsTabStop = false;

            _textBox = new TextBox
            {
                BorderThickness = new Thickness(0),
                VerticalContentAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Right
            };
            _textBox.TextChanged += textBoxTextChanged;
            _textBox.LostKeyboardFocus += (sender, e) => showValue();
            _textBox.PreviewKeyDown += textBoxPreviewKeyDown;

            RepeatButton btnUp = stepButton("\u25B2");
            btnUp.Click += (sender, e) => OnIncrement();
            RepeatButton btnDown = stepButton("\u25BC");
            _btnUp = btnUp;
            _btnDown = btnDown;
            btnDown.Click += (sender, e) => OnDecrement();

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());

            Grid.SetRowSpan(_textBox, 2);
            grid.Children.Add(_textBox);

            // The watermark lies over the empty text box and lets the clicks through to it.
            _watermark = new TextBlock
            {
                Foreground = Brushes.Gray,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(2, 0, 4, 0),
                IsHitTestVisible = false
            };
            Grid.SetRowSpan(_watermark, 2);
            grid.Children.Add(_watermark);
            Grid.SetColumn(btnUp, 1);
            grid.Children.Add(btnUp);
            Grid.SetColumn(btnDown, 1);
            Grid.SetRow(btnDown, 1);
            grid.Children.Add(btnDown);

            Content = new Border
            {
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1),
                Background = Brushes.White,
                MinHeight = 24,
                Child = grid
            };
        }

        #endregion Constructors

        #region Properties

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// True shows Value without letting the user change it.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _textBox.IsReadOnly; }
            set
            {
                _textBox.IsReadOnly = value;
                _btnUp.IsEnabled = !value;
                _btnDown.IsEnabled = !value;
            }
        }

        /// <summary>
        /// The value the box takes when the user empties its text.
        /// </summary>
        public T DefaultValue { get; set; }

        /// <summary>
        /// Shown in the box while its text is empty (a hint such as the value it would get).
        /// </summary>
        public object Watermark
        {
            get { return _watermark.Text; }
            set
            {
                _watermark.Text = value?.ToString();
                showWatermark();
            }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Value changed (by typing, the buttons or code); OldValue and NewValue are the values.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        #endregion Events

        #region Abstract

        /// <summary>Steps Value up (the up button, the Up key).</summary>
        protected abstract void OnIncrement();

        /// <summary>Steps Value down (the down button, the Down key).</summary>
        protected abstract void OnDecrement();

        /// <summary>Reads typed text as a value; false when the text is not one.</summary>
        protected abstract bool TryConvertTextToValue(string text, out T value);

        /// <summary>The text that shows Value.</summary>
        protected abstract string ConvertValueToText();

        /// <summary>Called when the user leaves the box, before the text is rewritten.</summary>
        protected virtual void OnTextCommitted()
        {
        }

        #endregion Abstract

        #region Private

        /// <summary>
        /// Rewrites the text from Value (after the user's own typing is finished).
        /// </summary>
        private void showValue()
        {
            OnTextCommitted();
            _textBox.Text = ConvertValueToText();
        }

        private static void onValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpDownBase<T> upDown = (UpDownBase<T>)d;
            if (!upDown._valueFromText)
                upDown._textBox.Text = upDown.ConvertValueToText();
            upDown.ValueChanged?.Invoke(upDown, new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue));
        }

        private void showWatermark()
        {
            _watermark.Visibility = string.IsNullOrEmpty(_textBox.Text) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void textBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            showWatermark();
            T value;
            if (string.IsNullOrWhiteSpace(_textBox.Text))
                value = DefaultValue;
            else if (!TryConvertTextToValue(_textBox.Text, out value))
                return;

            _valueFromText = true;
            try
            {
                Value = value;
            }
            finally
            {
                _valueFromText = false;
            }
        }

        private void textBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_textBox.IsReadOnly)
                return;

            if (e.Key == Key.Up)
            {
                OnIncrement();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                OnDecrement();
                e.Handled = true;
            }
        }

        private static RepeatButton stepButton(string glyph)
        {
            return new RepeatButton
            {
                Content = glyph,
                FontSize = 7,
                Width = 16,
                Padding = new Thickness(0),
                Focusable = false
            };
        }

        #endregion Private
    }
}
