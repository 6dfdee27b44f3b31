/*
 * Carries the supplier document's lines as DocumentLinesModel, ready to import.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Documents
{
    public class LoadDocLineResponse : DocumentResponseBase
    {
        public DocumentLinesModel[] DocumentLinesModels { get; set; }
    }
}
