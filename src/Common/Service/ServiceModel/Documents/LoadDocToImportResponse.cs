/*
 * Carries, as strings, the codes of the supplier documents waiting to be imported.
 */
namespace Common.Service.ServiceModel.Documents
{
    public class LoadDocToImportResponse : DocumentResponseBase
    {
        public string[] DocumentsNo { get; set; }
    }
}
