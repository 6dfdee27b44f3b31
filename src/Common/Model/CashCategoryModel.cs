namespace Common.Model
{
    /// <summary>
    /// A category of the till's keys: its name, its VAT, its colour and image, and its place.
    /// </summary>
    public class CashCategoryModel : Models
    {
        public string Name { get; set; }

        public long VatId { get; set; }

        public string VatCode { get; set; }

        public double VatValue { get; set; }

        /// <summary>
        /// The colour as a hex string.
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// The place of the category on the till.
        /// </summary>
        public int? CashOrder { get; set; }

        public byte[] Image { get; set; }
    }
}
