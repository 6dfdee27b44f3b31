using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// One barcode of an item: the code, its type, the unit it counts and how many of that unit.
    /// </summary>
    public class BarcodeModel : Models
    {
        public long ItemID { get; set; }

        public string Barcode { get; set; }

        public BarcodeType Type { get; set; }

        /// <summary>
        /// Type as its number, for the grid's combo box.
        /// </summary>
        public int TypeToInt
        {
            get { return (int)Type; }
            set { Type = (BarcodeType)value; }
        }

        public UMs UM { get; set; }

        /// <summary>
        /// UM as its number, for the grid's combo box.
        /// </summary>
        public int UmToInt
        {
            get { return (int)UM; }
            set { UM = (UMs)value; }
        }

        public int Multiplier { get; set; }

        public bool PrimaryBarcode { get; set; }
    }
}
