using Common.Model.View;

namespace Common.Service.ServiceModel.Items
{
    public class GetViewItemResponse : ResponseBase
    {
        /// <summary>
        /// Null when no item matches.
        /// </summary>
        public ViewItemModel ViewItemModel { get; set; }
    }
}
