using NerpLabels._Labels;

namespace Client.Modules._ItemsCategories;

/// <summary>
/// For ColorOption pattern
/// Tri-state options for Half & Half feature.
/// -1 = Inherit from parent category
///  1 = Allowed
///  0 = Not allowed
/// </summary>
public sealed class HalfOption
{
    private const int InheritCode = -1;
    private const int AllowedCode = 1;
    private const int NotAllowedCode = 0;

    public int Code { get; private set; }
    public string Text { get; private set; }

    /// <summary>
    /// A new array on each call, so every dropdown binds its own option instances.
    /// </summary>
    public static HalfOption[] Options(string inheritText)
    {
        return
        [
            new HalfOption { Code = InheritCode, Text = inheritText },
            new HalfOption { Code = AllowedCode, Text = Labels.HalfAllowed },
            new HalfOption { Code = NotAllowedCode, Text = Labels.HalfNotAllowed },
        ];
    }

    /// <summary>null → InheritCode; true → 1; false → 0.</summary>
    public static int CodeOf(bool? value)
    {
        // Null means no override, so the dropdown shows the inherit entry and saving it writes
        // null back.
        if (value == null) return InheritCode;
        return value.Value ? AllowedCode : NotAllowedCode;
    }

    /// <summary>InheritCode → null; 1 → true; 0 → false.</summary>
    public static bool? ValueOf(object selectedCode)
    {
        // A boxed value of any other type, including a long or a string, is read as inherit rather
        // than throwing.
        if (selectedCode is not int code)            return null;
        if (code == AllowedCode)                     return true;
        if (code == NotAllowedCode)                  return false;
        return null;  // InheritCode or unknown
    }
}
