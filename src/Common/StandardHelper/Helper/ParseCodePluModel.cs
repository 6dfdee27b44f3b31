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

        /// <summary>
        /// True when the code was read as a scale code (see PluHelper.ParseBarcode).
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// True when the code was read with the scale's bag layout.
        /// </summary>
        public bool IsBag { get; set; }

        /// <summary>
        /// The price the code carries; null when its layout has none.
        /// </summary>
        public double? Price { get; set; }

        /// <summary>
        /// The weight (kg) the code carries; null when its layout has none.
        /// </summary>
        public double? Weight { get; set; }
    }
}
