namespace Common.Model.Filter
{
    public class CashBarrierFilter : GenericFilter
    {
        /// <summary>
        /// Every cash barrier, not one page of them.
        /// </summary>
        public bool All { get; set; }
    }
}
