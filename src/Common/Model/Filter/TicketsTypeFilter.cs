namespace Common.Model.Filter
{
    public class TicketsTypeFilter : GenericFilter
    {
        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Every ticket type, with no page.
        /// </summary>
        public bool All { get; set; }
    }
}
