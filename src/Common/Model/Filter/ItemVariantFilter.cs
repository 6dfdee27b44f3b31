namespace Common.Model.Filter
{
    /// <summary>
    /// Which variants a list asks for; a null or empty criterion does not filter.
    /// </summary>
    public class ItemVariantFilter : GenericFilter
    {
        /// <param name="onlyVariant1">Only the variants used as first variant of an item.</param>
        /// <param name="onlyVariant2">Only the variants used as second variant of an item.</param>
        public ItemVariantFilter(bool onlyVariant1 = false, bool onlyVariant2 = false, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            OnlyVariant1 = onlyVariant1;
            OnlyVariant2 = onlyVariant2;
        }

        public bool OnlyVariant1 { get; set; }

        public bool OnlyVariant2 { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// True asks for every variant, whatever the other criteria.
        /// </summary>
        public bool All { get; set; }
    }
}
