using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// An ingredient in a dish's recipe, in the order the recipe lists it. Quantity and
    /// MaterialType are set only for an ingredient tied to a stock item.
    /// </summary>
    public class RestaurantItemIngredientModel : Models
    {
        public long ItemId { get; set; }

        public long IngredientId { get; set; }

        public string IngredientCode { get; set; }

        public string IngredientDescription { get; set; }

        public double? Quantity { get; set; }

        public MaterialType? MaterialType { get; set; }

        /// <summary>
        /// Whether the customer may ask for the dish without it.
        /// </summary>
        public bool IsRemovable { get; set; }

        public int SortOrder { get; set; }
    }
}
