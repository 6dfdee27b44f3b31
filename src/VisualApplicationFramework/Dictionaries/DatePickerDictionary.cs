using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for date pickers; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style of a key. 0 (default) is the plain look; a key without a style of its own is 0 too.
    /// </summary>
    [Flags]
    public enum DatePickerDictionary
    {
        DatePicker01 = 0,

        // Keys without a style of their own: the plain look.
        Default = 0,
        Sfondo = 0,
        G00 = 0,
        DTP_DEFAULT = 0,
        None = 0,
        PageAccounting = 0,
        _Default = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        CUSTOM = 0,
        Filter = 0,
        FilterDatePicker = 0,
        Orario = 0,
        Standard = 0,
        StandardSingleRow = 0,

        // Keys of the server configuration, scheduled execution, statistics, alerts and AI pages.
        WithText = 0,

        // Keys of the home page (no style of their own).
        WithError = 0,
    }
}
