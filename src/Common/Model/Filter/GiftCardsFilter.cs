namespace Common.Model.Filter
{
    public class GiftCardsFilter : GenericFilter
    {
        public GiftCardsFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }
    }
}
