/*
 * Carries how many valued stock movements match the filter, with paging left out.
 */
namespace Common.Service.ServiceModel.ItemValueLeadgerEntry
{
    public class GetItemValueLeadgerEntryCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
