using Common.Model;

namespace StandardHelper.Helper
{
    /// <summary>
    /// A scale code to look an item up by: the PLU of a scale's price list.
    /// </summary>
    public class ParseCodePluModel
    {
        /// <summary>
        /// True when the code is a PLU.
        /// </summary>
        public bool IsPlu { get; set; }

        public int Plu { get; set; }

        /// <summary>
        /// The scale the PLU belongs to.
        /// </summary>
        public BalanceModel Balance { get; set; }
    }
}
