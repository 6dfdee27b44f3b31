/*
 * Carries the matching stock movements, one page of them when the filter sets one.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ItemLeadgerEntry
{
    public class GetItemLeadgerEntryResponse : ResponseBase
    {
        public ItemLeadgerEntryModel[] ItemLeadgerEntryModels { get; set; }
    }
}
