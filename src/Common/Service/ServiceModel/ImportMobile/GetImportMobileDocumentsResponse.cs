/*
 * Carries the imported mobile documents, one ImportDocumentModel for each document.
 */
using Common.Model.Imports;

namespace Common.Service.ServiceModel.ImportMobile
{
    public class GetImportMobileDocumentsResponse : ResponseBase
    {
        public ImportDocumentModel[] ImportDocuments { get; set; }
    }
}
