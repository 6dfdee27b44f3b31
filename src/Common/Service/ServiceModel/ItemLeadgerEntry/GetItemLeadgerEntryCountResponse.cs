/*
 * Carries how many stock movements match the filter, with paging left out.
 */
namespace Common.Service.ServiceModel.ItemLeadgerEntry
{
    public class GetItemLeadgerEntryCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
