using System.Collections.Generic;
using System.Linq;
using Common.Model;
using NerpLabels._Labels;

namespace Client.Modules._ItemsCategories;

/// <summary>
/// For ColorOption pattern
/// Format-group options for category's UseFormats override.
/// Code = -1   : inherit from parent
/// Code = 0    : no formats for this category
/// Code = N    : use format-group N
/// </summary>
public sealed class FormatGroupOption
{
    private const long InheritCode = -1L;
    private const long NoFormatsCode = 0L;

    public long Code { get; private set; }
    public string Text { get; private set; }

    /// <summary>
    /// Builds the dropdown options from existing RestaurantFormats.
    /// Groups formats by GroupId; uses the GroupName of the first format in each group as the label.
    /// </summary>
    public static FormatGroupOption[] Options(string inheritText, IEnumerable<RestaurantFormatModel> formats)
    {
        // Group ids are expected to be positive so they never collide with the reserved codes -1
        // and 0.
        var list = new List<FormatGroupOption>
        {
            new() { Code = InheritCode,    Text = inheritText },
            new() { Code = NoFormatsCode,  Text = Labels.FormatsNone },
        };
        // Formats without a GroupId are dropped; duplicate GroupIds collapse to one entry labelled
        // by the first format seen, or the id itself when that name is null.
        list.AddRange(
            (formats ?? Enumerable.Empty<RestaurantFormatModel>())
                .Where(f => f.GroupId.HasValue)
                .GroupBy(f => f.GroupId.Value)
                .Select(g => new FormatGroupOption
                {
                    Code = g.Key,
                    Text = g.First().GroupName ?? g.Key.ToString(),
                })
                .OrderBy(o => o.Text)
        );
        return list.ToArray();
    }

    /// <summary>null → InheritCode; value → value.</summary>
    public static long CodeOf(long? value) => value ?? InheritCode;

    /// <summary>InheritCode → null; otherwise → value.</summary>
    public static long? ValueOf(object selectedCode)
    {
        // Only a boxed long matches; a boxed int of the same number falls through to null, so the
        // options must keep Code typed long.
        if (selectedCode is not long code || code == InheritCode) return null;
        return code;
    }
}
