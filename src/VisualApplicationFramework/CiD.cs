using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Common.Model.Internal;
using VisualApplicationFramework.Controls.CustomControl;
using Xceed.Wpf.Toolkit;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Creates the controls of the pages in code. Each Add* method creates its control, gives it
    /// the caption and the styles it is passed, adds it to <c>parent</c> and returns it. The parent
    /// may be a Panel (the control is added to its children), an ItemsControl such as a TabControl
    /// (added to its items) or a ContentControl such as a TabItem, GroupBox or ScrollViewer (it
    /// becomes the content); with a null parent the control is not added anywhere. A control with a
    /// caption is added together with its caption label, the label above it (with a null parent
    /// it gets no caption).
    /// </summary>
    public static partial class CiD
    {
        #region Properties

        /// <summary>
        /// When true, every caption carries its full text as a tooltip, so a caption cut short by
        /// its width can still be read. The application sets it at start-up.
        /// </summary>
        public static bool TooltipTestiLunghi { get; set; }

        #endregion Properties

        #region Containers

        public static TabControl AddTabControl()
        {
            return AddTabControl(null);
        }

        public static TabControl AddTabControl(this FrameworkElement parent, TabControlDictionary tabControlDictionary = default)
        {
            TabControl tabControl = new TabControl();
            applyStyle(tabControl, tabControlDictionary);
            addToParent(parent, tabControl);
            return tabControl;
        }

        /// <summary>
        /// Adds a tab with <paramref name="header"/> as its header; <paramref name="parent"/> is
        /// the TabControl.
        /// </summary>
        public static TabItem AddTabItem(this FrameworkElement parent, string header, TabItemDictionary tabItemDictionary = default)
        {
            TabItem tabItem = new TabItem { Header = header };
            applyStyle(tabItem, tabItemDictionary);
            addToParent(parent, tabItem);
            return tabItem;
        }

        public static WrapPanel AddWrapPanel(this FrameworkElement parent, WrapPanelDictionary wrapPanelDictionary = default)
        {
            WrapPanel wrapPanel = new WrapPanel();
            applyStyle(wrapPanel, wrapPanelDictionary);
            addToParent(parent, wrapPanel);
            return wrapPanel;
        }

        public static StackPanel AddStackPanel(this FrameworkElement parent, StackPanelDictionary stackPanelDictionary = default)
        {
            StackPanel stackPanel = new StackPanel();
            applyStyle(stackPanel, stackPanelDictionary);
            addToParent(parent, stackPanel);
            return stackPanel;
        }

        public static ScrollViewer AddScrollView(this FrameworkElement parent, ScrollViewDictionary scrollViewDictionary)
        {
            ScrollViewer scrollViewer = new ScrollViewer();
            applyStyle(scrollViewer, scrollViewDictionary);
            addToParent(parent, scrollViewer);
            return scrollViewer;
        }

        /// <summary>
        /// Adds a group box with <paramref name="header"/> (a text, or a control such as an image
        /// beside a title) as its header; its content is the next control added to it.
        /// </summary>
        public static GroupBox AddGroupBox(this FrameworkElement parent, object header, GroupBoxDictionary groupBoxDictionary = default)
        {
            GroupBox groupBox = new GroupBox { Header = header, Margin = new Thickness(4) };
            applyStyle(groupBox, groupBoxDictionary);
            addToParent(parent, groupBox);
            return groupBox;
        }

        #endregion Containers

        #region Controls

        /// <summary>
        /// Adds a button showing <paramref name="img"/> (the bytes of an image file) followed by
        /// <paramref name="text"/>.
        /// </summary>
        public static ButtonCust AddButton(this FrameworkElement parent, string text, byte[] img,
            ButtonDictionary buttonDictionary = default,
            ImageDictionary imageDictionary = default,
            LabelDictionary labelDictionary = default)
        {
            Image image = new Image { Source = ImageSourceFactory.FromBytes(img), Width = 20, Height = 20 };
            applyStyle(image, imageDictionary);

            ButtonCust button = new ButtonCust(image, AddLabel(null, text, labelDictionary)) { Margin = new Thickness(3) };
            applyStyle(button, buttonDictionary);
            addToParent(parent, button);
            return button;
        }

        /// <summary>
        /// Adds a button that shows only <paramref name="img"/> (the bytes of an image file).
        /// </summary>
        public static ButtonCust AddButton(this FrameworkElement parent, byte[] img,
            ButtonDictionary buttonDictionary = default,
            ImageDictionary imageDictionary = default)
        {
            Image image = new Image { Source = ImageSourceFactory.FromBytes(img), Width = 20, Height = 20 };
            applyStyle(image, imageDictionary);

            ButtonCust button = new ButtonCust(image, null) { Margin = new Thickness(3) };
            applyStyle(button, buttonDictionary);
            addToParent(parent, button);
            return button;
        }

        /// <summary>
        /// Creates a label showing <paramref name="text"/> as it is (an underscore is not taken as
        /// an access key).
        /// </summary>
        public static Label AddLabel(this FrameworkElement parent, string text, LabelDictionary labelDictionary = default)
        {
            Label label = new Label
            {
                Content = new TextBlock { Text = text, TextTrimming = TextTrimming.CharacterEllipsis }
            };
            if (TooltipTestiLunghi)
                label.ToolTip = text;
            applyStyle(label, labelDictionary);
            addToParent(parent, label);
            return label;
        }

        public static TextBox AddTextBox(this FrameworkElement parent, string text,
            TextBoxDictionary textBoxDictionary = default,
            LabelDictionary labelDictionary = default)
        {
            TextBox textBox = new TextBox { MinWidth = 150 };
            applyStyle(textBox, textBoxDictionary);
            addWithCaption(parent, text, labelDictionary, textBox);
            return textBox;
        }

        public static PasswordBox AddPasswordBox(this FrameworkElement parent, string text)
        {
            PasswordBox passwordBox = new PasswordBox { MinWidth = 150 };
            addWithCaption(parent, text, default, passwordBox);
            return passwordBox;
        }

        public static ComboBox AddComboBox(this FrameworkElement parent, string text,
            LabelDictionary labelDictionary = default,
            ComboboxDictionary comboboxDictionary = default)
        {
            ComboBox comboBox = new ComboBox { MinWidth = 150 };
            applyStyle(comboBox, comboboxDictionary);
            addWithCaption(parent, text, labelDictionary, comboBox);
            return comboBox;
        }

        /// <summary>
        /// Adds a combo box whose items are picked with check boxes (any number of them).
        /// </summary>
        public static CheckComboBox AddCheckComboBox(this FrameworkElement parent, string text)
        {
            CheckComboBox checkComboBox = new CheckComboBox { MinWidth = 150 };
            addWithCaption(parent, text, default, checkComboBox);
            return checkComboBox;
        }

        /// <summary>
        /// Adds a check box whose content is the caption <paramref name="text"/>; with
        /// <paramref name="isHorizontal"/> false the caption stands above the box instead.
        /// <paramref name="notTouchable"/> makes it show its state only (the user cannot change
        /// it), <paramref name="hasThreeState"/> lets it take the third (null) state, and
        /// <paramref name="isChecked"/> sets the state it starts in.
        /// </summary>
        public static CheckBox AddCheckBox(this FrameworkElement parent, string text,
            LabelDictionary labelDictionary = default,
            CheckBoxDictionary checkBoxDictionary = default,
            bool isHorizontal = true,
            bool notTouchable = false,
            bool hasThreeState = false,
            bool? isChecked = null)
        {
            CheckBox checkBox = new CheckBox
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(3),
                IsThreeState = hasThreeState
            };
            if (notTouchable)
            {
                checkBox.IsHitTestVisible = false;
                checkBox.Focusable = false;
            }
            if (isChecked.HasValue)
                checkBox.IsChecked = isChecked;
            applyStyle(checkBox, checkBoxDictionary);

            if (isHorizontal)
            {
                checkBox.Content = AddLabel(null, text, labelDictionary);
                addToParent(parent, checkBox);
            }
            else
                addWithCaption(parent, text, labelDictionary, checkBox);
            return checkBox;
        }

        public static DoubleUpDown AddDoubleUpDown(this FrameworkElement parent, string text,
            DoubleUpDownDictionary doubleUpDownDictionary = default,
            LabelDictionary labelDictionary = default)
        {
            DoubleUpDown doubleUpDown = new DoubleUpDown { MinWidth = 150 };
            applyStyle(doubleUpDown, doubleUpDownDictionary);
            addWithCaption(parent, text, labelDictionary, doubleUpDown);
            return doubleUpDown;
        }

        public static IntegerUpDown AddIntegerUpDownBase(this FrameworkElement parent, string text,
            IntegerUpDownDictionary integerUpDownDictionary = default,
            LabelDictionary labelDictionary = default)
        {
            IntegerUpDown integerUpDown = new IntegerUpDown { MinWidth = 150 };
            applyStyle(integerUpDown, integerUpDownDictionary);
            addWithCaption(parent, text, labelDictionary, integerUpDown);
            return integerUpDown;
        }

        #endregion Controls

        #region Sources

        /// <summary>
        /// Fills the items of <paramref name="itemsControl"/> with <paramref name="source"/>. On a
        /// ComboBox (any Selector) SelectedValue is read from the <paramref name="selectedValuePath"/>
        /// property of the items; the text shown is their <paramref name="displayMemberPath"/>
        /// property. Null paths use the items themselves.
        /// </summary>
        public static void AddSource(this ItemsControl itemsControl, IEnumerable source,
            string selectedValuePath = null,
            string displayMemberPath = null)
        {
            if (itemsControl is Selector selector)
                selector.SelectedValuePath = selectedValuePath;
            itemsControl.DisplayMemberPath = displayMemberPath;
            itemsControl.ItemsSource = source;
        }

        /// <summary>
        /// Fills the items of <paramref name="itemsControl"/> with the members of the enum
        /// <paramref name="enumType"/>, in the order of their values: the text shown is the
        /// member's name, and on a ComboBox SelectedValue is its int value. With
        /// <paramref name="values"/> only the members of those values are offered. Returns the
        /// items.
        /// </summary>
        public static KeyValue[] AddSourceEnum(this ItemsControl itemsControl, Type enumType, params int[] values)
        {
            // No value given offers every member.
            KeyValue[] items = GetSourceEnum(enumType, values?.Length > 0 ? values : null);

            AddSource(itemsControl, items, nameof(KeyValue.Value), nameof(KeyValue.Display));
            return items;
        }

        /// <summary>
        /// The members of <paramref name="enumType"/> (only <paramref name="values"/> when given)
        /// as Display/Value pairs, for a combo box or a combo box column.
        /// </summary>
        public static KeyValue[] GetSourceEnum(Type enumType, int[] values = null)
        {
            // An alias (a second name of one value) lists its value once.
            return Enum.GetValues(enumType)
                .Cast<object>()
                .Distinct()
                .Select(member => new KeyValue { Display = Enum.GetName(enumType, member), Value = Convert.ToInt32(member) })
                .Where(item => values == null || values.Contains(item.Value))
                .ToArray();
        }

        #endregion Sources

        #region Simple-name calls

        // A page that imports CiD with `using static` calls these by their simple name, and C#
        // does not bring extension methods into scope that way; these overloads (same work, a
        // narrower first parameter) are what such calls find.

        public static ButtonCust AddButton(Panel parent, string text, byte[] img,
            ButtonDictionary buttonDictionary = default,
            ImageDictionary imageDictionary = default,
            LabelDictionary labelDictionary = default)
        {
            return AddButton((FrameworkElement)parent, text, img, buttonDictionary, imageDictionary, labelDictionary);
        }

        public static TextBox AddTextBox(Panel parent, string text,
            TextBoxDictionary textBoxDictionary = default,
            LabelDictionary labelDictionary = default)
        {
            return AddTextBox((FrameworkElement)parent, text, textBoxDictionary, labelDictionary);
        }

        public static ComboBox AddComboBox(Panel parent, string text,
            LabelDictionary labelDictionary = default,
            ComboboxDictionary comboboxDictionary = default)
        {
            return AddComboBox((FrameworkElement)parent, text, labelDictionary, comboboxDictionary);
        }

        public static KeyValue[] AddSourceEnum(ComboBox comboBox, Type enumType, int[] values = null)
        {
            return AddSourceEnum((ItemsControl)comboBox, enumType, values);
        }

        #endregion Simple-name calls

        #region Private

        private static void addToParent(FrameworkElement parent, UIElement child)
        {
            switch (parent)
            {
                case null:
                    break;
                case Panel panel:
                    panel.Children.Add(child);
                    break;
                case ItemsControl itemsControl:
                    itemsControl.Items.Add(child);
                    break;
                case ContentControl contentControl:
                    contentControl.Content = child;
                    break;
                case Decorator decorator:
                    decorator.Child = child;
                    break;
            }
        }

        /// <summary>
        /// Adds <paramref name="control"/> to the parent under a caption label showing
        /// <paramref name="text"/>. Without a parent there is nowhere to put the caption, so the
        /// control is left alone, free to be placed by the caller.
        /// </summary>
        private static void addWithCaption(FrameworkElement parent, string text, LabelDictionary labelDictionary, Control control)
        {
            if (parent == null)
                return;

            StackPanel field = new StackPanel { Margin = new Thickness(3) };
            Label caption = AddLabel(field, text, labelDictionary);
            caption.Target = control;
            field.Children.Add(control);
            addToParent(parent, field);
        }

        private static void applyStyle<TDictionary>(FrameworkElement element, TDictionary key) where TDictionary : struct, Enum
        {
            Style style = GetStyle(key);
            if (style != null)
                element.Style = style;
        }

        #endregion Private
    }
}
