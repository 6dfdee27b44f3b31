namespace Common.Model
{
    /// <summary>
    /// A dish's own price in one restaurant format (in place of the price the format's rule gives).
    /// </summary>
    public class RestaurantItemFormatPriceModel : Models
    {
        public long FormatId { get; set; }

        public double? Price { get; set; }
    }
}
