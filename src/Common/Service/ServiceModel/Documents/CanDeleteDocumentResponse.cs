namespace Common.Service.ServiceModel.Documents
{
    public class CanDeleteDocumentResponse : DocumentResponseBase
    {
    }
}
