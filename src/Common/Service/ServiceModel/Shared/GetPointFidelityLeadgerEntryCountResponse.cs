/*
 * Reply to GetPointFidelityLeadgerEntryCountRequest; Count holds the number of matching movements.
 */
namespace Common.Service.ServiceModel.Shared
{
    public class GetPointFidelityLeadgerEntryCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
