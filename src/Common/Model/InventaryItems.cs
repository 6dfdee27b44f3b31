namespace Common.Model
{
    /// <summary>
    /// An item as the inventory template lists it: its ID, code, description and barcode.
    /// </summary>
    public class InventaryItems
    {
        public long ID { get; set; }

        public string ItemCode { get; set; }

        public string Description { get; set; }

        public string Barcode { get; set; }
    }
}
