namespace Common.Model.Filter
{
    public class VatFilter : GenericFilter
    {
        public VatFilter(string vatCode = null, long? id = null, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            VatCode = vatCode;
            ID = id;
        }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string VatCode { get; set; }

        /// <summary>
        /// Every VAT rate, as one list with no page.
        /// </summary>
        public bool All { get; set; }
    }
}
