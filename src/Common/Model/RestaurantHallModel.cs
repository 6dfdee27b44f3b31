namespace Common.Model
{
    /// <summary>
    /// A restaurant hall: its name, the cover item charged per guest, its cash barrier and the
    /// self-order limits (null means no limit set).
    /// </summary>
    public class RestaurantHallModel : Models
    {
        public string Hall { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        public long? CoverItemId { get; set; }

        public long? CashBarrierId { get; set; }

        public int? SelfOrderMaxDishes { get; set; }

        public int? SelfOrderIntervalMinutes { get; set; }

        public int? SelfOrderMaxPerItemPerCover { get; set; }
    }
}
