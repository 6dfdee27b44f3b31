using Common.Model.Imports;

namespace Common.Service.ServiceModel.ImportBuffer
{
    public class GetImportedBuffersResponse : ResponseBase
    {
        /// <summary>
        /// The rows, each of the kind its import type makes (ImportItemModel, ImportDocumentModel...).
        /// </summary>
        public ImportModel[] ImportModels { get; set; }
    }
}
