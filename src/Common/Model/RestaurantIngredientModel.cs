using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// An ingredient a restaurant item may hold, which the guest may add or remove.
    /// </summary>
    public class RestaurantIngredientModel : Models
    {
        public string Code { get; set; }

        /// <summary>
        /// The numeration the code was taken from; null for a code typed by hand.
        /// </summary>
        public long? NumerationID { get; set; }

        public string Ingredient { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// What adding the ingredient costs.
        /// </summary>
        public double AddPrice { get; set; }

        /// <summary>
        /// What removing the ingredient takes off the price.
        /// </summary>
        public double RemoveDiscount { get; set; }

        /// <summary>
        /// The stock item the ingredient draws on; null for none.
        /// </summary>
        public long? ItemId { get; set; }

        public string ItemCode { get; set; }

        public string ItemDescription { get; set; }

        /// <summary>
        /// The quantity of the stock item; null when no item is linked.
        /// </summary>
        public double? Quantity { get; set; }

        /// <summary>
        /// How the stock item is drawn on; null when no item is linked.
        /// </summary>
        public MaterialType? MaterialType { get; set; }
    }
}
