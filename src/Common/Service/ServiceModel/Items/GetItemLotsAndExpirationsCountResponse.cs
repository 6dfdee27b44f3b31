/*
 * Reply to GetItemLotsAndExpirationsCountRequest, giving how many lots match the filter.
 */
namespace Common.Service.ServiceModel.Items
{
    public class GetItemLotsAndExpirationsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
