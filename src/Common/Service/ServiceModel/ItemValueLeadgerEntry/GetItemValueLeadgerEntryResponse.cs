/*
 * Reply carrying the valued stock movements that were found, as an array of entry models.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ItemValueLeadgerEntry
{
    public class GetItemValueLeadgerEntryResponse : ResponseBase
    {
        public ItemValueLeadgerEntryModel[] ItemValueLeadgerEntryModels { get; set; }
    }
}
