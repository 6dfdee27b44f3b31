/*
 * Reply to GetViewItemsRequest, holding the matching items as the lists show them.
 */
using Common.Model.View;

namespace Common.Service.ServiceModel.Items
{
    public class GetViewItemsResponse : ResponseBase
    {
        public ViewItemModel[] ViewItems { get; set; }
    }
}
