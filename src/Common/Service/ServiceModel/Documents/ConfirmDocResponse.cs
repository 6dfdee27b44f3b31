using Common.Model;

namespace Common.Service.ServiceModel.Documents
{
    public class ConfirmDocResponse : DocumentResponseBase
    {
        /// <summary>
        /// The document as confirmed.
        /// </summary>
        public DocumentsModel DocumentsModel { get; set; }
    }
}
