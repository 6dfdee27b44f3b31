using Common.Model.View;

namespace Common.Service.ServiceModel.Items
{
    public class GetViewItemReferenceResponse : ResponseBase
    {
        /// <summary>
        /// Null when the supplier has no such reference.
        /// </summary>
        public ViewItemReferenceModel ViewItemReferenceModel { get; set; }
    }
}
