using System;
using Common.Helper;
using Common.Model;
using Common.Service.ServiceModel.Documents;

namespace Client.Services
{
    public partial class Service
    {
        #region SuppPackingSlip

        /// <summary>
        /// The codes of the supplier documents ready to import; none when the call fails.
        /// </summary>
        public LoadDocToImportResponse LoadDocToImport()
        {
            return post(new LoadDocToImportRequest()) ?? new LoadDocToImportResponse { DocumentsNo = Array.Empty<string>() };
        }

        /// <summary>
        /// The lines of the supplier's document with this code. When the call fails the answer
        /// has Result false and no line.
        /// </summary>
        public LoadDocLineResponse LoadDocLine(long documentId, long? supplierId, string documentCode, DateTime? date)
        {
            return post(new LoadDocLineRequest(documentId, supplierId, documentCode, date))
                ?? new LoadDocLineResponse { DocumentLinesModels = Array.Empty<DocumentLinesModel>() };
        }

        /// <summary>
        /// The estimated and actual additional costs of the document. When the call fails the
        /// answer has Result false and the reason in Ex.
        /// </summary>
        public CheckCostsDocumentResponse GetCheckCostsDocument(CheckCostsDocumentRequest request)
        {
            try
            {
                CheckCostsDocumentResponse response = _client.EncryptedClient.Post(request);
                if (response == null || !response.Result)
                {
                    Logger.Error($"{nameof(CheckCostsDocumentRequest)}: the server did not carry out the request.");
                }
                return response ?? new CheckCostsDocumentResponse { Ex = new InvalidOperationException("The server sent no answer.") };
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 0, nameof(CheckCostsDocumentRequest));
                return new CheckCostsDocumentResponse { Ex = ex };
            }
        }

        #endregion SuppPackingSlip
    }
}
