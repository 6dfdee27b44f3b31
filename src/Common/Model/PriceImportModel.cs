namespace Common.Model
{
    /// <summary>
    /// A price read from the price import file: the item code, the price group's name and the price.
    /// </summary>
    public class PriceImportModel : Models
    {
        public string ItemCode { get; set; }

        public string PriceGroup { get; set; }

        public double Price { get; set; }
    }
}
