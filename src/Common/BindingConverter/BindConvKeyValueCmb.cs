using System;

namespace Common.BindingConverter
{
    /// <summary>
    /// Binds an enum field of a grid row to a combo box column whose items are KeyValue pairs
    /// (Value = the member's int value); it converts as BindConvEnumCmb does.
    /// </summary>
    public class BindConvKeyValueCmb : BindConvEnumCmb
    {
        public BindConvKeyValueCmb(Type enumType) : base(enumType)
        {
        }
    }
}
