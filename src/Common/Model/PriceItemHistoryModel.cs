using System;

namespace Common.Model
{
    /// <summary>
    /// A change of an item's price in one price group: the price it took and when.
    /// </summary>
    public class PriceItemHistoryModel : Models
    {
        public long PriceGroupId { get; set; }

        public string PriceGroup { get; set; }

        public DateTime DateChanged { get; set; }

        public double Price { get; set; }
    }
}
