using System;
using Common.Enum;

namespace Common.Model.View
{
    /// <summary>
    /// A meat traceability record of a purchase document line, as the meat controls list shows
    /// it: the product, the document it came with, and the animal's data.
    /// </summary>
    public class ViewMeatControlModel : Models
    {
        public MeatType MeatType { get; set; }

        public string ProductDescription { get; set; }

        /// <summary>
        /// The supplier's name.
        /// </summary>
        public string Supplier { get; set; }

        /// <summary>
        /// The document the record came with; null when it came with none.
        /// </summary>
        public long? DocumentId { get; set; }

        public DateTime? DocumentDate { get; set; }

        public string DocumentCode { get; set; }

        public double Quantity { get; set; }

        public string Lot { get; set; }

        public string BreedingCode { get; set; }

        public DateTime? DateOfSlaughter { get; set; }

        public string EarTag { get; set; }

        /// <summary>
        /// The warehouse's name.
        /// </summary>
        public string Warehouse { get; set; }
    }
}
