/*
 * Adds no fields, so the revert reply holds only what DocumentResponseBase holds.
 */
namespace Common.Service.ServiceModel.Documents
{
    public class RevertDocumentsResponse : DocumentResponseBase
    {
    }
}
