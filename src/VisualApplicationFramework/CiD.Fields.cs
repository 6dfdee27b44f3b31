using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Common.Helper;
using Common.Model;
using VisualApplicationFramework.Controls.CustomControl;

namespace VisualApplicationFramework
{
    public static partial class CiD
    {
        #region Fields

        /// <summary>
        /// Adds a date picker under the caption <paramref name="text"/>.
        /// </summary>
        public static DatePicker AddDatePicker(this FrameworkElement parent, string text,
            LabelDictionary labelDictionary = default,
            DatePickerDictionary datePicker = default)
        {
            DatePicker picker = new DatePicker { MinWidth = 150 };
            applyStyle(picker, datePicker);
            addWithCaption(parent, text, labelDictionary, picker);
            return picker;
        }

        /// <summary>
        /// Adds a text box under the caption <paramref name="text"/> with a button showing
        /// <paramref name="img"/> on its right (a check or a search the page hangs on its Click).
        /// </summary>
        public static Tuple<TextBox, Button> AddTextBoxAndButton(this FrameworkElement parent, string text, byte[] img,
            LabelDictionary lb = default,
            TextBoxDictionary textBox = default)
        {
            TextBox box = new TextBox { MinWidth = 150 };
            applyStyle(box, textBox);

            Button button = AddButton((FrameworkElement)null, string.Empty, img);
            button.Margin = new Thickness(3, 0, 0, 0);

            DockPanel row = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(button, Dock.Right);
            row.Children.Add(button);
            row.Children.Add(box);

            if (parent != null)
            {
                StackPanel field = new StackPanel { Margin = new Thickness(3) };
                Label caption = AddLabel(field, text, lb);
                caption.Target = box;
                field.Children.Add(row);
                addToParent(parent, field);
            }

            return Tuple.Create(box, button);
        }

        /// <summary>
        /// Adds a caption and a value side by side (a total of a summary panel); returns the two
        /// labels, the caption first, so the page can change the value later.
        /// </summary>
        public static Label[] AddDoubleLabelBaseStyle(this FrameworkElement parent, string label, string value,
            LabelDictionary labelDictionary = default,
            LabelDictionary valueDictionary = default)
        {
            StackPanel pair = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(3, 0, 12, 0) };
            Label caption = AddLabel(pair, label, labelDictionary);
            Label text = AddLabel(pair, value, valueDictionary);
            text.FontWeight = FontWeights.SemiBold;
            addToParent(parent, pair);
            return new[] { caption, text };
        }

        /// <summary>
        /// Adds a grid whose columns the page adds itself.
        /// </summary>
        public static DataGridCustom AddDataGrid(this FrameworkElement parent, DataGridDictionary dataGridDictionary = default)
        {
            DataGridCustom dataGrid = new DataGridCustom
            {
                AutoGenerateColumns = false,
                CanUserDeleteRows = false,
                Margin = new Thickness(3),
            };
            applyStyle(dataGrid, dataGridDictionary);
            addToParent(parent, dataGrid);
            return dataGrid;
        }

        /// <summary>
        /// The customer wizard's form of AddTextBox (its named arguments are textBox and lb); a
        /// caller on a WrapPanel gets this one, with the same work.
        /// </summary>
        public static TextBox AddTextBox(WrapPanel parent, string text,
            TextBoxDictionary textBox = default,
            LabelDictionary lb = default)
        {
            return AddTextBox((FrameworkElement)parent, text, textBox, lb);
        }

        /// <summary>
        /// Adds a stack panel laid out along <paramref name="orientation"/>; with
        /// <paramref name="spaceBetween"/> it keeps a margin from its neighbours.
        /// </summary>
        public static StackPanel AddStackPanel(this FrameworkElement parent, Orientation orientation, bool spaceBetween)
        {
            StackPanel stackPanel = new StackPanel
            {
                Orientation = orientation,
                Margin = spaceBetween ? new Thickness(3) : new Thickness(0),
            };
            addToParent(parent, stackPanel);
            return stackPanel;
        }

        /// <summary>
        /// The order wizard's form of AddButton, with the image as a bitmap (on a StackPanel).
        /// </summary>
        public static Button AddButton(StackPanel parent, string text, System.Drawing.Bitmap img,
            ButtonDictionary buttonDictionary = default,
            ImageDictionary imageDictionary = default,
            LabelDictionary labelDictionary = default)
        {
            return AddButton((FrameworkElement)parent, text, img.ToPngBytes(), buttonDictionary, imageDictionary, labelDictionary);
        }

        #endregion Fields

        #region Bindings

        /// <summary>
        /// Binds <paramref name="property"/> of <paramref name="element"/> to the
        /// <paramref name="path"/> property of <paramref name="source"/>; a null trigger keeps the
        /// property's own (a text box writes back when it loses focus).
        /// </summary>
        public static BindingExpressionBase AddBinding(this FrameworkElement element, string path, DependencyProperty property, object source,
            BindingMode mode = BindingMode.TwoWay,
            IValueConverter converter = null,
            string stringFormat = null,
            UpdateSourceTrigger? updateSourceTrigger = null)
        {
            Binding binding = new Binding(path)
            {
                Source = source,
                Mode = mode,
                Converter = converter,
            };
            if (!string.IsNullOrEmpty(stringFormat))
                binding.StringFormat = stringFormat;
            if (updateSourceTrigger.HasValue)
                binding.UpdateSourceTrigger = updateSourceTrigger.Value;
            if (source is Models model)
            {
                // A value the user gives the control goes back to the record and marks it changed.
                binding.NotifyOnSourceUpdated = true;
                Binding.AddSourceUpdatedHandler(element, (sender, e) =>
                {
                    if (e.TargetObject == element && e.Property == property)
                        model.IsChanged = true;
                });
            }

            return element.SetBinding(property, binding);
        }

        /// <summary>
        /// Shows the <paramref name="path"/> property of <paramref name="source"/> in
        /// <paramref name="property"/> through the format (one way: a formatted total is not typed back).
        /// </summary>
        public static BindingExpressionBase AddBinding(this FrameworkElement element, string path, DependencyProperty property, object source, string stringFormat)
        {
            return AddBinding(element, path, property, source, BindingMode.OneWay, null, stringFormat);
        }

        #endregion Bindings
    }
}
