using System;
using Common.Enum;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Documents;

namespace Client.Services
{
    public partial class Service
    {
        #region Documents

        /// <summary>
        /// The documents that match the filter (one page of them when the filter carries one).
        /// When the call fails the answer has Result false and no document.
        /// </summary>
        public GetDocumentsResponse GetDocuments(GenericFilter filter)
        {
            return post(new GetDocumentsRequest(filter)) ?? new GetDocumentsResponse { DocumentsModels = Array.Empty<DocumentsModel>() };
        }

        /// <summary>
        /// How many documents match the filter; 0 when the call fails.
        /// </summary>
        public int GetDocumentsCount(GenericFilter filter)
        {
            return post(new GetDocumentsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// One document, with its lines when withLines is set (the whole document when it is not
        /// given). When the call fails the answer has Result false and no document.
        /// </summary>
        public GetDocumentResponse GetDocument(long id, bool withLines = true)
        {
            return post(new GetDocumentRequest(id, withLines)) ?? new GetDocumentResponse();
        }

        /// <summary>
        /// The document the given one was merged into, or null when there is none or the call fails.
        /// </summary>
        public DocumentsModel GetDocumentMainDocumentOf(long id, bool withLines)
        {
            return post(new GetDocumentMainDocumentOfRequest(id, withLines))?.DocumentModel;
        }

        /// <summary>
        /// The lines of a document that match the filter. When the call fails the answer has
        /// Result false and no line.
        /// </summary>
        public GetDocumentLinesResponse GetDocumentLines(DocumentLinesFilter filter)
        {
            return post(new GetDocumentLinesRequest(filter)) ?? new GetDocumentLinesResponse { DocumentLinesModels = Array.Empty<DocumentLinesModel>() };
        }

        /// <summary>
        /// Result is true when the server deleted them.
        /// </summary>
        public DeleteDocumentsResponse DeleteDocuments(params long[] ids)
        {
            return post(new DeleteDocumentsRequest(ids)) ?? new DeleteDocumentsResponse();
        }

        /// <summary>
        /// Result is true when the server reverted them.
        /// </summary>
        public RevertDocumentsResponse RevertDocuments(long[] ids)
        {
            return post(new RevertDocumentsRequest(ids)) ?? new RevertDocumentsResponse();
        }

        /// <summary>
        /// Result is true when the document may be deleted; otherwise MessageCode says why.
        /// </summary>
        public CanDeleteDocumentResponse CanDeleteDocument(long id)
        {
            return sendDocumentRequest(new CanDeleteDocumentRequest(id));
        }

        /// <summary>
        /// Stores the document with its lines. When the server refuses, the answer carries its
        /// message; when the call fails the answer has Result false.
        /// </summary>
        public AddOrUpdateDocumentsResponse AddOrUpdateDocument(DocumentsModel document)
        {
            return sendDocumentRequest(new AddOrUpdateDocumentsRequest(document));
        }

        /// <summary>
        /// Confirms the document. When the server refuses, the answer carries its message; when
        /// the call fails the answer has Result false.
        /// </summary>
        public ConfirmDocResponse ConfirmDoc(DocumentsModel document)
        {
            return sendDocumentRequest(new ConfirmDocRequest(document));
        }

        /// <summary>
        /// Result is true when the server took the till sale to send again.
        /// </summary>
        public ReSendSellToCediResponse ReSendSellToCedi(long id)
        {
            return post(new ReSendSellToCediRequest(id)) ?? new ReSendSellToCediResponse();
        }

        /// <summary>
        /// One till ticket with its lines; when the call fails the answer has no header and no line.
        /// </summary>
        public GetSellCashTicketResponse GetSellCashTicket(long id)
        {
            return post(new GetSellCashTicketRequest(id)) ?? new GetSellCashTicketResponse { TicketLines = Array.Empty<DocumentLinesModel>() };
        }

        public GetSummaryCustPackingSlipResponse GetSummaryCustPackingSlip(DocumentsFilter filter)
        {
            return post(new GetSummaryCustPackingSlipRequest(filter)) ?? new GetSummaryCustPackingSlipResponse();
        }

        public GetSummaryCustInvoiceResponse GetSummaryCustInvoice(DocumentsFilter filter)
        {
            return post(new GetSummaryCustInvoiceRequest(filter)) ?? new GetSummaryCustInvoiceResponse();
        }

        public GetSummarySuppPackingSlipResponse GetSummarySuppPackingSlip(DocumentsFilter filter)
        {
            return post(new GetSummarySuppPackingSlipRequest(filter)) ?? new GetSummarySuppPackingSlipResponse();
        }

        public GetSummarySuppInvoiceResponse GetSummarySuppInvoice(DocumentsFilter filter)
        {
            return post(new GetSummarySuppInvoiceRequest(filter)) ?? new GetSummarySuppInvoiceResponse();
        }

        public GetSummarySellCashBarrierResponse GetSummarySellCashBarrier(DocumentsFilter filter)
        {
            return post(new GetSummarySellCashBarrierRequest(filter)) ?? new GetSummarySellCashBarrierResponse();
        }

        /// <summary>
        /// The rows of a till sales statistic over a period; when the call fails the answer has
        /// Result false and no row.
        /// </summary>
        public GetStatisticsResponse GetStatistics(StatisticType type, DateTime? from, DateTime? to, StatisticsFilter filter)
        {
            return post(new GetStatisticsRequest(type, from, to, filter)) ?? new GetStatisticsResponse { Models = Array.Empty<Common.Model.View.StatisticsModel>() };
        }

        /// <summary>
        /// Posts a request whose refusal the caller shows: the server's answer is returned as it
        /// came (Result false with its message when it refused), and a failed post (logged)
        /// returns an answer with Result false and the error in Ex.
        /// </summary>
        private TResponse sendDocumentRequest<TResponse>(ServiceStack.IReturn<TResponse> request) where TResponse : DocumentResponseBase, new()
        {
            try
            {
                TResponse response = _client.EncryptedClient.Post(request);
                if (response != null && response.Result)
                {
                    return response;
                }
                Common.Helper.Logger.Error($"{request.GetType().Name}: the server did not carry out the request.");
                return response ?? new TResponse { Ex = new InvalidOperationException("The server sent no answer.") };
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, 0, request.GetType().Name);
                return new TResponse { Ex = ex };
            }
        }

        #endregion Documents
    }
}
