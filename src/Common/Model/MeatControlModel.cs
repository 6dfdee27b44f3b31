using System;
using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A meat traceability record of a purchase document: the product, its lot and quantity, and
    /// the animal's data (ear tag, slaughterhouse, breeding code, date of slaughter).
    /// </summary>
    public class MeatControlModel : Models
    {
        public MeatType MeatType { get; set; }

        public string ProductDescription { get; set; }

        public string Lot { get; set; }

        public double Quantity { get; set; }

        public string EarTag { get; set; }

        public string Slaughterhouse { get; set; }

        public string BreedingCode { get; set; }

        public DateTime? DateOfSlaughter { get; set; }
    }
}
