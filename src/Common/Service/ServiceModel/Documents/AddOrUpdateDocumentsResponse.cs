using Common.Model;

namespace Common.Service.ServiceModel.Documents
{
    public class AddOrUpdateDocumentsResponse : DocumentResponseBase
    {
        /// <summary>
        /// The document as stored, with its ID and code.
        /// </summary>
        public DocumentsModel DocumentsModel { get; set; }
    }
}
