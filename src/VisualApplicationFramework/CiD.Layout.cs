using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common.Model.Internal;
using Xceed.Wpf.Toolkit;

namespace VisualApplicationFramework
{
    public static partial class CiD
    {
        #region Layout

        /// <summary>
        /// Adds a text block showing <paramref name="text"/> (wrapped at the width it is given).
        /// </summary>
        public static TextBlock AddTextBlock(this FrameworkElement parent, string text, TextBlockDictionary textBlockDictionary = default)
        {
            TextBlock textBlock = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(3) };
            applyStyle(textBlock, textBlockDictionary);
            addToParent(parent, textBlock);
            return textBlock;
        }

        /// <summary>
        /// Adds a dock panel; with <paramref name="insertFirst"/> it goes before the parent's
        /// other children.
        /// </summary>
        public static DockPanel AddDockPanel(this FrameworkElement parent, DockPanelDictionary dockPanelDictionary = default, bool insertFirst = false)
        {
            DockPanel dockPanel = new DockPanel();
            applyStyle(dockPanel, dockPanelDictionary);
            addToParent(parent, dockPanel, insertFirst);
            return dockPanel;
        }

        /// <summary>
        /// Adds a stack panel; with <paramref name="insertFirst"/> it goes before the parent's
        /// other children.
        /// </summary>
        public static StackPanel AddStackPanel(this FrameworkElement parent, StackPanelDictionary stackPanelDictionary, bool insertFirst)
        {
            StackPanel stackPanel = new StackPanel();
            applyStyle(stackPanel, stackPanelDictionary);
            addToParent(parent, stackPanel, insertFirst);
            return stackPanel;
        }

        public static ScrollViewer AddScrollView(this FrameworkElement parent)
        {
            return AddScrollView(parent, default(ScrollViewDictionary));
        }

        public static Grid AddGrid(this FrameworkElement parent, GridDictionary gridDictionary = default)
        {
            Grid grid = new Grid();
            applyStyle(grid, gridDictionary);
            addToParent(parent, grid);
            return grid;
        }

        /// <summary>
        /// Adds a border; its content is the next control added to it.
        /// </summary>
        public static Border AddBorder(this FrameworkElement parent, BorderDictionary borderDictionary = default)
        {
            Border border = new Border();
            applyStyle(border, borderDictionary);
            addToParent(parent, border);
            return border;
        }

        /// <summary>
        /// Adds a control created elsewhere to <paramref name="parent"/>; with
        /// <paramref name="insert"/> it goes at position <paramref name="index"/> of a panel's
        /// children instead of after them.
        /// </summary>
        public static void AddChild(this UIElement child, FrameworkElement parent, bool insert = false, int index = 0)
        {
            if (insert && parent is Panel panel)
                panel.Children.Insert(Math.Min(index, panel.Children.Count), child);
            else
                addToParent(parent, child);
        }

        #endregion Layout

        #region Controls with another form

        /// <summary>
        /// Adds a tab control styled by <paramref name="id"/>, not placed anywhere.
        /// </summary>
        public static TabControl AddTabControl(TabControlDictionary id)
        {
            return AddTabControl(null, id);
        }

        /// <summary>
        /// Adds a check combo box whose caption has the look <paramref name="labelDictionary"/>.
        /// </summary>
        public static CheckComboBox AddCheckComboBox(this FrameworkElement parent, string text, LabelDictionary labelDictionary)
        {
            CheckComboBox checkComboBox = new CheckComboBox { MinWidth = 150 };
            addWithCaption(parent, text, labelDictionary, checkComboBox);
            return checkComboBox;
        }

        public static IntegerUpDown AddIntegerUpDownBase(this FrameworkElement parent, string text)
        {
            return AddIntegerUpDownBase(parent, text, default, default);
        }

        /// <summary>
        /// Fills the combo box with the members of the enum, as AddSourceEnum does, and selects
        /// the member of value <paramref name="selectedValue"/>.
        /// </summary>
        public static KeyValue[] AddSourceEnum(this ItemsControl itemsControl, Type enumType, int[] values, int selectedValue)
        {
            KeyValue[] items = AddSourceEnum(itemsControl, enumType, values);
            if (itemsControl is System.Windows.Controls.Primitives.Selector selector)
                selector.SelectedValue = selectedValue;
            return items;
        }

        /// <summary>
        /// Checks <paramref name="items"/> among the items of the combo box, the others staying as
        /// they are.
        /// </summary>
        public static void AddSelectedItems(CheckComboBox checkComboBox, IEnumerable items)
        {
            foreach (object item in items)
            {
                if (!checkComboBox.SelectedItems.Contains(item))
                    checkComboBox.SelectedItems.Add(item);
            }
        }

        #endregion Controls with another form

        #region Resources

        /// <summary>
        /// The framework's own named resources (the colours of the chart series), for the keys
        /// the application's resources do not hold.
        /// </summary>
        private static readonly Dictionary<string, object> _resources = new Dictionary<string, object>
        {
            { "GraficoSerie1", frozen(new SolidColorBrush(Color.FromRgb(0x1F, 0x77, 0xB4))) },
            { "GraficoSerie2", frozen(new SolidColorBrush(Color.FromRgb(0xFF, 0x7F, 0x0E))) },
            { "GraficoSerie3", frozen(new SolidColorBrush(Color.FromRgb(0x2C, 0xA0, 0x2C))) },
            { "GraficoSerie4", frozen(new SolidColorBrush(Color.FromRgb(0xD6, 0x27, 0x28))) },
            { "GraficoSerie5", frozen(new SolidColorBrush(Color.FromRgb(0x94, 0x67, 0xBD))) },
            { "GraficoSerie6", frozen(new SolidColorBrush(Color.FromRgb(0x8C, 0x56, 0x4B))) },
            { "GraficoSerie7", frozen(new SolidColorBrush(Color.FromRgb(0xE3, 0x77, 0xC2))) },
            { "GraficoAltri", frozen(new SolidColorBrush(Color.FromRgb(0xA0, 0xA0, 0xA0))) },
        };

        /// <summary>
        /// The resource <paramref name="key"/> of the application, or of the framework when the
        /// application has none of that name; null when neither has it.
        /// </summary>
        public static T GetResource<T>(string key) where T : class
        {
            if (Application.Current?.TryFindResource(key) is T resource)
                return resource;
            return _resources.TryGetValue(key, out object own) ? own as T : null;
        }

        /// <summary>
        /// The style of the dictionary key named <paramref name="key"/> (a member of any style
        /// dictionary, for example "RiquadroAvvisiRosso"); null when no dictionary has it.
        /// </summary>
        public static Style GetStyle(string key)
        {
            foreach (Type dictionary in _targetTypes.Keys)
            {
                if (Enum.IsDefined(dictionary, key ?? ""))
                {
                    object member = Enum.Parse(dictionary, key);
                    return (Style)typeof(CiD).GetMethods()
                        .First(m => m.Name == nameof(GetStyle) && m.IsGenericMethodDefinition)
                        .MakeGenericMethod(dictionary)
                        .Invoke(null, new[] { member });
                }
            }
            return null;
        }

        private static Brush frozen(SolidColorBrush brush)
        {
            brush.Freeze();
            return brush;
        }

        #endregion Resources

        private static void addToParent(FrameworkElement parent, UIElement child, bool insertFirst)
        {
            if (insertFirst && parent is Panel panel)
                panel.Children.Insert(0, child);
            else
                addToParent(parent, child);
        }
    }
}
