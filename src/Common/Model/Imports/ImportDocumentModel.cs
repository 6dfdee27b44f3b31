using System;

namespace Common.Model.Imports
{
    /// <summary>
    /// An imported document line (from a file, a terminal or the mobile app); the lines of one
    /// document share its DocumentNumber.
    /// </summary>
    public class ImportDocumentModel : ImportModel
    {
        public DateTime? DateDocument { get; set; }

        public string DocumentNumber { get; set; }

        /// <summary>
        /// How many rows the imported document has (in the list of imported documents).
        /// </summary>
        public int RowNumber { get; set; }

        public string Barcode { get; set; }

        public string Reference { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Pieces per package.
        /// </summary>
        public double PxC { get; set; }

        public double Price { get; set; }

        /// <summary>
        /// The VAT rate as a fraction: 0.22 is 22%.
        /// </summary>
        public double VatValue { get; set; }

        public double Quantity { get; set; }

        public string UM { get; set; }

        public string Lot { get; set; }

        public DateTime? Expiration { get; set; }
    }
}
