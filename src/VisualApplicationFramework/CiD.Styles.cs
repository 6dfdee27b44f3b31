/*
 * Builds WPF styles from enum keys: each dictionary enum type is tied to the control type it
 * styles, and each enum member to the property values it sets. GetStyle<TDictionary> turns a key,
 * single or combined, into a Style whose setters come from the matching members. It chains one
 * Style per member through BasedOn, then seals and caches the result, so later calls with the same
 * key return the same object. The string-keyed GetStyle of the resources part reaches this method
 * by reflection, trying each enum type listed in _targetTypes. A key whose enum type or members
 * are missing from the tables fails with KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;

namespace VisualApplicationFramework
{
    public static partial class CiD
    {
        #region Style catalogue

        /// <summary>
        /// The control type each dictionary styles.
        /// </summary>
        private static readonly Dictionary<Type, Type> _targetTypes = new Dictionary<Type, Type>
        {
            { typeof(ButtonDictionary), typeof(Button) },
            { typeof(CheckBoxDictionary), typeof(CheckBox) },
            { typeof(ComboboxDictionary), typeof(ComboBox) },
            { typeof(ImageDictionary), typeof(Image) },
            { typeof(IntegerUpDownDictionary), typeof(IntegerUpDown) },
            { typeof(LabelDictionary), typeof(Label) },
            { typeof(ListViewItemDictionary), typeof(ListViewItem) },
            { typeof(ScrollViewDictionary), typeof(ScrollViewer) },
            { typeof(StackPanelDictionary), typeof(StackPanel) },
            { typeof(TabControlDictionary), typeof(TabControl) },
            { typeof(TabItemDictionary), typeof(TabItem) },
            { typeof(TextBlockDictionary), typeof(TextBlock) },
            { typeof(TextBoxDictionary), typeof(TextBox) },
            { typeof(TreeViewItemDictionary), typeof(TreeViewItem) },
            { typeof(WindowsDictionary), typeof(Window) },
            { typeof(WrapPanelDictionary), typeof(WrapPanel) },
            { typeof(GridDictionary), typeof(Grid) },
            { typeof(BorderDictionary), typeof(Border) },
        };

        /// <summary>
        /// What each dictionary key sets.
        /// </summary>
        private static readonly Dictionary<Enum, (DependencyProperty Property, object Value)[]> _setters = new Dictionary<Enum, (DependencyProperty, object)[]>
        {
            // Buttons of the page bars: image and text side by side.
            { ButtonDictionary.Search, new[] { setter(FrameworkElement.MarginProperty, new Thickness(4)), setter(FrameworkElement.MinWidthProperty, 90.0), setter(FrameworkElement.HeightProperty, 32.0) } },
            { ButtonDictionary.WithMeButton, new[] { setter(FrameworkElement.MarginProperty, new Thickness(4)), setter(FrameworkElement.MinWidthProperty, 90.0), setter(FrameworkElement.HeightProperty, 32.0) } },
            { ButtonDictionary.Small, new[] { setter(FrameworkElement.MarginProperty, new Thickness(3)), setter(FrameworkElement.MinWidthProperty, 70.0), setter(FrameworkElement.HeightProperty, 28.0) } },
            { ButtonDictionary.SummaryStyle, new[] { setter(Control.BackgroundProperty, Brushes.WhiteSmoke), setter(Control.FontWeightProperty, FontWeights.SemiBold) } },
            // Image buttons inside grid rows.
            { ButtonDictionary.GridViewButton, new[] { setter(FrameworkElement.MarginProperty, new Thickness(1)), setter(Control.BackgroundProperty, Brushes.Transparent), setter(Control.BorderThicknessProperty, new Thickness(0)) } },
            { ButtonDictionary.DataGridButton, new[] { setter(FrameworkElement.MarginProperty, new Thickness(1)), setter(Control.BackgroundProperty, Brushes.Transparent), setter(Control.BorderThicknessProperty, new Thickness(0)) } },
            { ButtonDictionary.btnCommand, new[] { setter(FrameworkElement.MarginProperty, new Thickness(1)), setter(Control.BackgroundProperty, Brushes.Transparent), setter(Control.BorderThicknessProperty, new Thickness(0)) } },

            { CheckBoxDictionary.UseUnchecked, new[] { setter(System.Windows.Controls.Primitives.ToggleButton.IsThreeStateProperty, false), setter(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, false) } },

            { ComboboxDictionary.WizardComboBox, new[] { setter(FrameworkElement.WidthProperty, 250.0) } },
            { ComboboxDictionary.Action, new[] { setter(FrameworkElement.WidthProperty, 160.0) } },

            { ImageDictionary.Search, new[] { setter(FrameworkElement.WidthProperty, 20.0), setter(FrameworkElement.HeightProperty, 20.0), setter(FrameworkElement.MarginProperty, new Thickness(0, 0, 4, 0)) } },
            { ImageDictionary.WithMeImage, new[] { setter(FrameworkElement.WidthProperty, 20.0), setter(FrameworkElement.HeightProperty, 20.0), setter(FrameworkElement.MarginProperty, new Thickness(0, 0, 4, 0)) } },

            { IntegerUpDownDictionary.Program, new[] { setter(FrameworkElement.WidthProperty, 150.0), setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left) } },

            { LabelDictionary.LIST_ITEM, new[] { setter(Control.PaddingProperty, new Thickness(2)) } },
            { LabelDictionary.WithMeRequiredMarginLabel, new[] { setter(FrameworkElement.MarginProperty, new Thickness(0, 4, 0, 0)), setter(Control.FontWeightProperty, FontWeights.SemiBold) } },
            { LabelDictionary.FilterRequiredMarginLabel, new[] { setter(FrameworkElement.MarginProperty, new Thickness(0, 4, 0, 0)), setter(Control.FontWeightProperty, FontWeights.SemiBold) } },
            { LabelDictionary.NormalLabel, new[] { setter(Control.PaddingProperty, new Thickness(4)) } },
            { LabelDictionary.WindowsLabel, new[] { setter(Control.PaddingProperty, new Thickness(0)), setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center) } },
            { LabelDictionary.BindingLabel, new[] { setter(Control.PaddingProperty, new Thickness(2, 0, 2, 0)) } },
            { LabelDictionary.ButtonlLbl, new[] { setter(Control.PaddingProperty, new Thickness(2)) } },
            { LabelDictionary.WithMeLabel, new[] { setter(Control.PaddingProperty, new Thickness(0)), setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center) } },
            { LabelDictionary.Large, new[] { setter(FrameworkElement.WidthProperty, 200.0) } },

            { ListViewItemDictionary.Default, new[] { setter(Control.PaddingProperty, new Thickness(2)) } },

            { ScrollViewDictionary.Vertical, new[] { setter(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto), setter(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled) } },

            { StackPanelDictionary.BigItems, new[] { setter(FrameworkElement.MarginProperty, new Thickness(8)) } },
            { StackPanelDictionary.WrapPanel, new[] { setter(StackPanel.OrientationProperty, Orientation.Vertical), setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch) } },

            { TabControlDictionary.TabCMS, new[] { setter(FrameworkElement.MarginProperty, new Thickness(4)) } },

            { TabItemDictionary.WizardTab, new[] { setter(Control.PaddingProperty, new Thickness(10, 4, 10, 4)), setter(Control.FontSizeProperty, 14.0) } },

            { TextBlockDictionary.DefaultTextBlock, new[] { setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap), setter(FrameworkElement.MarginProperty, new Thickness(4)) } },
            { TextBlockDictionary.Message, new[] { setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap), setter(TextBlock.FontSizeProperty, 14.0), setter(FrameworkElement.MarginProperty, new Thickness(4)) } },

            { TextBoxDictionary.WizardTextBox, new[] { setter(FrameworkElement.WidthProperty, 250.0) } },
            { TextBoxDictionary.Action, new[] { setter(FrameworkElement.WidthProperty, 160.0) } },
            { TextBoxDictionary.Right, new[] { setter(FrameworkElement.WidthProperty, 250.0), setter(TextBox.TextAlignmentProperty, TextAlignment.Right) } },
            { TextBoxDictionary.Multiline, new[] { setter(FrameworkElement.WidthProperty, 350.0), setter(FrameworkElement.MinHeightProperty, 120.0), setter(TextBoxBase.AcceptsReturnProperty, true), setter(TextBox.TextWrappingProperty, TextWrapping.Wrap), setter(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto) } },

            { WindowsDictionary.DefaultPopUp, new[] { setter(Control.FontSizeProperty, 13.0) } },
            { WindowsDictionary.WithMeWindow, new[] { setter(FrameworkElement.WidthProperty, 900.0), setter(FrameworkElement.HeightProperty, 650.0) } },
            { WindowsDictionary.WizProcurement_VatType, new[] { setter(FrameworkElement.WidthProperty, 800.0), setter(FrameworkElement.HeightProperty, 600.0) } },
            { WindowsDictionary.ItemDiscovery, new[] { setter(FrameworkElement.WidthProperty, 1000.0), setter(FrameworkElement.HeightProperty, 700.0) } },
            { WindowsDictionary.EnumModuleDictionary, new[] { setter(FrameworkElement.WidthProperty, 1000.0), setter(FrameworkElement.HeightProperty, 700.0) } },
            { WindowsDictionary.Discovery, new[] { setter(FrameworkElement.WidthProperty, 900.0), setter(FrameworkElement.HeightProperty, 600.0) } },
            // The alerts panel in the corner of the home window: no frame, as large as its content.
            { WindowsDictionary.WindowsAvvisi, new[] { setter(Window.WindowStyleProperty, WindowStyle.None), setter(Window.ResizeModeProperty, ResizeMode.NoResize), setter(Window.SizeToContentProperty, SizeToContent.WidthAndHeight), setter(Window.ShowInTaskbarProperty, false) } },

            { WrapPanelDictionary.WizardPanel, new[] { setter(FrameworkElement.MarginProperty, new Thickness(10)) } },
            { WrapPanelDictionary.SummaryStyle, new[] { setter(FrameworkElement.MarginProperty, new Thickness(4)) } },
            { WrapPanelDictionary.Standard, new[] { setter(FrameworkElement.MarginProperty, new Thickness(6)) } },
            { WrapPanelDictionary.StandardWithLeftMargin, new[] { setter(FrameworkElement.MarginProperty, new Thickness(16, 4, 4, 4)) } },

            // Items of the tree pages.
            { TreeViewItemDictionary.Standard, new[] { setter(Control.PaddingProperty, new Thickness(2)), setter(Control.FontSizeProperty, 13.0) } },
            { TreeViewItemDictionary.Restaurant, new[] { setter(Control.PaddingProperty, new Thickness(4)), setter(Control.FontSizeProperty, 15.0) } },
            { TreeViewItemDictionary.TreeViewStandardThin, new[] { setter(Control.PaddingProperty, new Thickness(0)), setter(Control.FontSizeProperty, 12.0) } },

            // The frames of the alerts, coloured by level, and the assistant's messages.
            { TextBlockDictionary.AlertsLevelCritico, new[] { setter(TextBlock.ForegroundProperty, Brushes.Firebrick), setter(TextBlock.FontWeightProperty, FontWeights.Bold) } },
            { TextBlockDictionary.AlertsLevelAvviso, new[] { setter(TextBlock.ForegroundProperty, Brushes.DarkOrange), setter(TextBlock.FontWeightProperty, FontWeights.Bold) } },
            { TextBlockDictionary.AlertsLevelInfo, new[] { setter(TextBlock.ForegroundProperty, Brushes.SteelBlue), setter(TextBlock.FontWeightProperty, FontWeights.Bold) } },
            { GridDictionary.Pie, new[] { setter(FrameworkElement.WidthProperty, 220.0), setter(FrameworkElement.HeightProperty, 220.0) } },
            { BorderDictionary.AlertCardCritico, new[] { setter(Border.BorderBrushProperty, Brushes.Firebrick), setter(Border.BorderThicknessProperty, new Thickness(2)), setter(FrameworkElement.MarginProperty, new Thickness(4)), setter(Border.PaddingProperty, new Thickness(6)) } },
            { BorderDictionary.AlertCardAvviso, new[] { setter(Border.BorderBrushProperty, Brushes.DarkOrange), setter(Border.BorderThicknessProperty, new Thickness(2)), setter(FrameworkElement.MarginProperty, new Thickness(4)), setter(Border.PaddingProperty, new Thickness(6)) } },
            { BorderDictionary.AlertCardInfo, new[] { setter(Border.BorderBrushProperty, Brushes.SteelBlue), setter(Border.BorderThicknessProperty, new Thickness(2)), setter(FrameworkElement.MarginProperty, new Thickness(4)), setter(Border.PaddingProperty, new Thickness(6)) } },
            { BorderDictionary.AlertCardDone, new[] { setter(Border.BorderBrushProperty, Brushes.LightGray), setter(Border.BorderThicknessProperty, new Thickness(1)), setter(FrameworkElement.MarginProperty, new Thickness(4)), setter(Border.PaddingProperty, new Thickness(6)) } },
            { BorderDictionary.RiquadroAvvisiRosso, new[] { setter(Border.BorderBrushProperty, Brushes.Firebrick), setter(Border.BorderThicknessProperty, new Thickness(3)), setter(Border.BackgroundProperty, Brushes.White), setter(Border.PaddingProperty, new Thickness(10)) } },
            { BorderDictionary.RiquadroAvvisiBlu, new[] { setter(Border.BorderBrushProperty, Brushes.SteelBlue), setter(Border.BorderThicknessProperty, new Thickness(3)), setter(Border.BackgroundProperty, Brushes.White), setter(Border.PaddingProperty, new Thickness(10)) } },
            { BorderDictionary.AlertBadgeCritico, new[] { setter(Border.BackgroundProperty, Brushes.Firebrick), setter(Border.CornerRadiusProperty, new CornerRadius(8)) } },
            { BorderDictionary.AlertBadgeAvviso, new[] { setter(Border.BackgroundProperty, Brushes.DarkOrange), setter(Border.CornerRadiusProperty, new CornerRadius(8)) } },
            { BorderDictionary.AlertBadgeInfo, new[] { setter(Border.BackgroundProperty, Brushes.SteelBlue), setter(Border.CornerRadiusProperty, new CornerRadius(8)) } },
            { BorderDictionary.GenericAssistantQuestion, new[] { setter(Border.BackgroundProperty, Brushes.AliceBlue), setter(Border.CornerRadiusProperty, new CornerRadius(6)), setter(FrameworkElement.MarginProperty, new Thickness(60, 4, 4, 4)), setter(Border.PaddingProperty, new Thickness(8)) } },
            { BorderDictionary.GenericAssistantAnswer, new[] { setter(Border.BackgroundProperty, Brushes.WhiteSmoke), setter(Border.CornerRadiusProperty, new CornerRadius(6)), setter(FrameworkElement.MarginProperty, new Thickness(4, 4, 60, 4)), setter(Border.PaddingProperty, new Thickness(8)) } },
        };

        /// <summary>
        /// Styles already built, by key (combined keys included).
        /// </summary>
        private static readonly Dictionary<Enum, Style> _styles = new Dictionary<Enum, Style>();

        #endregion Style catalogue

        #region Public

        /// <summary>
        /// The style of a dictionary key, for the control type its dictionary styles (a window
        /// style for a <see cref="WindowsDictionary"/> key...). Default (0) gives null, the plain
        /// look. A combination of keys gives one style with what each member sets, taken in the
        /// order the members are declared. Styles are built once and shared.
        /// </summary>
        public static Style GetStyle<TDictionary>(TDictionary key) where TDictionary : struct, Enum
        {
            // Zero is default(T) for every dictionary, and the builders take that as their
            // optional argument, so an unstyled control gets a null Style and keeps its plain
            // look. Convert.ToInt64 reads the key's underlying number whatever integer type the
            // enum uses.
            if (Convert.ToInt64(key) == 0)
                return null;

            // The cache is shared by every caller on every thread, and Dictionary is not safe for
            // concurrent writes. Holding the lock across both lookup and build keeps two callers
            // from building the same key twice or writing at once. After the first call for a key,
            // the lock covers only a dictionary lookup.
            lock (_styles)
            {
                // The cache is keyed by the boxed enum, and boxed enums of different types are
                // never equal, so two dictionaries with members of the same number keep separate
                // entries. Combined keys are cached under the combined value itself. A key cached
                // as null (no matching member) is still found here and returned as null without
                // rebuilding.
                if (!_styles.TryGetValue(key, out Style style))
                {
                    // The control type comes from the dictionary's enum type, not the member, so
                    // every member of one dictionary styles the same kind of control. It becomes
                    // the style's TargetType, which WPF checks against the control the style is
                    // set on, so a dictionary's style put on another kind of control is rejected.
                    // An enum type missing from _targetTypes throws here.
                    Type targetType = _targetTypes[typeof(TDictionary)];
                    // Members are visited in the order Enum.GetValues returns them, which sorts by
                    // value; that order decides which member comes last in the chain. Worked case:
                    // for a key combining members of values 1 and 2, member 1 builds a style based
                    // on null. Member 2 then builds one based on that style, and the second is the
                    // one returned.
                    foreach (TDictionary member in Enum.GetValues<TDictionary>())
                    {
                        // Skipping zero matters because HasFlag with a zero member is true for any
                        // key, so without this test the zero member would be applied to every key.
                        // HasFlag is true when every bit of the member is set in the key. Worked
                        // case: with a key of value 3, members of value 1, 2 and 3 all pass the
                        // test, and each adds its own based-on style.
                        if (Convert.ToInt64(member) == 0 || !key.HasFlag(member))
                            continue;

                        // Each member's style is based on the previous one, so its setters win.
                        style = new Style(targetType, style);
                        // Every matched member must have an entry in _setters, or the indexer
                        // throws KeyNotFoundException. Each pair becomes a WPF Setter. The boxed
                        // value must already be of the property's own type, which is why the table
                        // writes widths as 90.0 rather than 90.
                        foreach ((DependencyProperty property, object value) in _setters[member])
                            style.Setters.Add(new Setter(property, value));
                    }

                    // The null check covers a key that matched no nonzero member, which leaves
                    // style null. Sealing makes the style read-only, so one instance can be handed
                    // to many controls without any of them changing it for the rest.
                    style?.Seal();
                    // The result is stored even when null, so a key with nothing to apply is
                    // worked out only once. The intermediate styles of a combination are not
                    // cached under their own keys.
                    _styles[key] = style;
                }

                // It is returned inside the lock; every later call with this key gets the same
                // instance.
                return style;
            }
        }

        #endregion Public

        #region Private

        /// <summary>
        /// Packs a property and a value into the tuple the _setters table holds, so each entry
        /// reads as setter(property, value). The value is boxed as object, and nothing here checks
        /// it against the property. Tuples keep the table free of WPF Setter objects until a style
        /// is actually requested, so nothing is built for keys that are never used.
        /// </summary>
        private static (DependencyProperty Property, object Value) setter(DependencyProperty property, object value)
        {
            return (property, value);
        }

        #endregion Private
    }
}
