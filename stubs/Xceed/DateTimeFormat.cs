// Stands in for Xceed.Wpf.Toolkit.DateTimeFormat of the Xceed WPF Toolkit (not served by NuGet for
// this target).

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// How a DateTimePicker shows its value: a standard pattern of the culture, or FormatString
    /// with Custom.
    /// </summary>
    public enum DateTimeFormat
    {
        FullDateTime,
        LongDate,
        LongTime,
        ShortDate,
        ShortTime,
        Custom,
    }
}
