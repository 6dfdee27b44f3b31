namespace Common.Model.Filter
{
    public class VatFilter : GenericFilter
    {
        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string VatCode { get; set; }
    }
}
