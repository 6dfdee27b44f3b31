/*
 * Reply to GetItemsCountRequest, giving how many items match the filter.
 */
namespace Common.Service.ServiceModel.Items
{
    public class GetItemsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
