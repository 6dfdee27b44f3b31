using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for text boxes; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (TextBox) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum TextBoxDictionary
    {
        WizardTextBox = 1,
        Action = 2,
        Right = 4
    }
}
