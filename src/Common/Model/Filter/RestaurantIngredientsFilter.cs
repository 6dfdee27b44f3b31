namespace Common.Model.Filter
{
    public class RestaurantIngredientsFilter : GenericFilter
    {
        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Ingredient { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public bool? Enabled { get; set; }
    }
}
