/*
 * Reply to GetViewItemsCountRequest, giving how many items match the view filter.
 */
namespace Common.Service.ServiceModel.Items
{
    public class GetViewItemsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
