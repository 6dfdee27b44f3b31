using System;

namespace Common.Enum
{
    /// <summary>
    /// Marks a unit of measure that is a weight, and the one a balance weighs in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class UMsAttribute : Attribute
    {
        public UMsAttribute(bool isWeight, bool isBalanceWeight)
        {
            IsWeight = isWeight;
            IsBalanceWeight = isBalanceWeight;
        }

        public bool IsWeight { get; }

        /// <summary>
        /// True for the unit a balance gives fractional quantities in, which are not rounded.
        /// </summary>
        public bool IsBalanceWeight { get; }
    }
}
