/*
 * Carries how many of the supplier's item references match, with paging left out.
 */
namespace Common.Service.ServiceModel.ItemReferences
{
    public class GetViewItemReferencesCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
