/*
 * Answer to deleting documents; the message code, parameters and error of its base tell why a
 * delete was refused.
 */
namespace Common.Service.ServiceModel.Documents
{
    public class DeleteDocumentsResponse : DocumentResponseBase
    {
    }
}
