using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// One line of an item's bill of materials: the material item and how much of it.
    /// </summary>
    public class BillOfMaterialModel : Models
    {
        private string _itemMaterialCode;

        public MaterialType MaterialType { get; set; }

        public ItemModel ItemMaterial { get; set; }

        /// <summary>
        /// The material item's code; the code typed in the grid until an item is found for it.
        /// </summary>
        public string ItemMaterialCode
        {
            get { return ItemMaterial?.ItemCode ?? _itemMaterialCode; }
            set { _itemMaterialCode = value; }
        }

        public string ItemMaterialDescription
        {
            get { return ItemMaterial?.Description; }
        }

        public double Quantity { get; set; }
    }
}
