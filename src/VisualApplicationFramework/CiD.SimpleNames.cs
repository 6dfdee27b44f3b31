/*
 * Gives each builder a form whose parent is any DependencyObject, so a page using CiD through
 * `using static` can call it on whatever it holds. Each form only converts the parent and forwards
 * every other argument unchanged to the narrower overload. Most convert with `as
 * FrameworkElement`, which forwards null when the parent is of another type. AddSource,
 * AddSourceEnum and AddBinding use a cast instead, which throws InvalidCastException for a parent
 * of the wrong type.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Common.Model.Internal;
using Xceed.Wpf.Toolkit;

namespace VisualApplicationFramework
{
    public static partial class CiD
    {
        #region Simple-name calls (any parent)

        // More of the simple-name forms (see "Simple-name calls" in CiD.cs): a page that imports
        // CiD with `using static` finds these, whatever the parent's type; a call through CiD.
        // still picks the extension form, whose first parameter is narrower.

        public static WrapPanel AddWrapPanel(DependencyObject parent, WrapPanelDictionary wrapPanelDictionary = default)
        {
            // The conversion is what makes the call resolve to the FrameworkElement overload: left
            // as a DependencyObject, the argument would match only this method and the call would
            // recurse without end.
            return AddWrapPanel(parent as FrameworkElement, wrapPanelDictionary);
        }

        public static StackPanel AddStackPanel(DependencyObject parent, StackPanelDictionary stackPanelDictionary, bool insertFirst = false)
        {
            // This forwards to the layout AddStackPanel, whose insertFirst has no default; here it
            // defaults to false, which appends the panel after the parent's children.
            return AddStackPanel(parent as FrameworkElement, stackPanelDictionary, insertFirst);
        }

        public static ScrollViewer AddScrollView(DependencyObject parent, ScrollViewDictionary scrollViewDictionary = default)
        {
            return AddScrollView(parent as FrameworkElement, scrollViewDictionary);
        }

        public static TabControl AddTabControl(DependencyObject parent, TabControlDictionary tabControlDictionary = default)
        {
            return AddTabControl(parent as FrameworkElement, tabControlDictionary);
        }

        public static TabItem AddTabItem(DependencyObject parent, string header, TabItemDictionary tabItemDictionary = default)
        {
            return AddTabItem(parent as FrameworkElement, header, tabItemDictionary);
        }

        public static GroupBox AddGroupBox(DependencyObject parent, string header)
        {
            return AddGroupBox(parent as FrameworkElement, header);
        }

        public static TextBlock AddTextBlock(DependencyObject parent, string text, TextBlockDictionary textBlockDictionary = default)
        {
            return AddTextBlock(parent as FrameworkElement, text, textBlockDictionary);
        }

        public static CheckBox AddCheckBox(DependencyObject parent, string text,
            LabelDictionary labelDictionary = default,
            CheckBoxDictionary checkBoxDictionary = default)
        {
            return AddCheckBox(parent as FrameworkElement, text, labelDictionary, checkBoxDictionary);
        }

        public static CheckComboBox AddCheckComboBox(DependencyObject parent, string text)
        {
            return AddCheckComboBox(parent as FrameworkElement, text);
        }

        public static PasswordBox AddPasswordBox(DependencyObject parent, string text)
        {
            return AddPasswordBox(parent as FrameworkElement, text);
        }

        public static DoubleUpDown AddDoubleUpDown(DependencyObject parent, string text)
        {
            return AddDoubleUpDown(parent as FrameworkElement, text);
        }

        public static IntegerUpDown AddIntegerUpDownBase(DependencyObject parent, string text)
        {
            // This reaches the two-argument FrameworkElement form, which passes default label and
            // up-down dictionaries on.
            return AddIntegerUpDownBase(parent as FrameworkElement, text);
        }

        public static DatePicker AddDatePicker(DependencyObject parent, string text,
            LabelDictionary labelDictionary = default,
            DatePickerDictionary datePicker = default)
        {
            return AddDatePicker(parent as FrameworkElement, text, labelDictionary, datePicker);
        }

        public static Tuple<TextBox, Button> AddTextBoxAndButton(DependencyObject parent, string text, byte[] img,
            LabelDictionary lb = default,
            TextBoxDictionary textBox = default)
        {
            return AddTextBoxAndButton(parent as FrameworkElement, text, img, lb, textBox);
        }

        public static void AddSource(DependencyObject itemsControl, IEnumerable source,
            string selectedValuePath = null,
            string displayMemberPath = null)
        {
            // This is a hard cast: a parent that is not an ItemsControl throws
            // InvalidCastException here instead of being forwarded as null, while null itself
            // passes through.
            AddSource((ItemsControl)itemsControl, source, selectedValuePath, displayMemberPath);
        }

        public static KeyValue[] AddSourceEnum(ComboBox comboBox, Type enumType, int[] values, int selectedValue)
        {
            // The cast to ItemsControl is needed: without it the call would pick this ComboBox
            // overload again and recurse. With it, the ItemsControl form fills the items and sets
            // SelectedValue to selectedValue.
            return AddSourceEnum((ItemsControl)comboBox, enumType, values, selectedValue);
        }

        public static BindingExpressionBase AddBinding(DependencyObject element, string path, DependencyProperty property, object source,
            BindingMode mode = BindingMode.TwoWay,
            IValueConverter converter = null,
            string stringFormat = null,
            UpdateSourceTrigger? updateSourceTrigger = null)
        {
            // This uses a cast rather than `as`, so a parent that is not a FrameworkElement throws
            // here. The mode defaults to TwoWay, so the binding goes both ways unless the caller
            // narrows it.
            return AddBinding((FrameworkElement)element, path, property, source, mode, converter, stringFormat, updateSourceTrigger);
        }

        #endregion Simple-name calls (any parent)
    }
}
