using System;
using Common.Service.ServiceModel;
using Common.Service.ServiceModel.LettureIa;
using ServiceStack;

namespace Client.Services
{
    public partial class Service
    {
        #region LettureIa

        /// <summary>
        /// The AI credit, or null when the call fails.
        /// </summary>
        public SaldoIaResponse SaldoIa()
        {
            return post(new SaldoIaRequest());
        }

        /// <summary>
        /// The server's AI reading of the pages of a supplier document, or null when the call fails.
        /// </summary>
        public LeggiDocumentoIaResponse LeggiDocumentoIa(LeggiDocumentoIaRequest richiesta)
        {
            return post(richiesta);
        }

        /// <summary>
        /// The AI readings from <paramref name="dal"/> to <paramref name="al"/> of one context
        /// (null for all); null when the call fails, with the reason in <paramref name="errore"/>.
        /// </summary>
        public LetturaIaModel[] GetLettureIa(DateTime? dal, DateTime? al, string contesto, out string errore)
        {
            return postIa(new GetLettureIaRequest(dal, al, contesto), out errore)?.Letture;
        }

        /// <summary>
        /// The assistant's answer to the question, or null when the call fails.
        /// </summary>
        public ChiediAssistenteIaResponse ChiediAssistenteIa(ChiediAssistenteIaRequest richiesta)
        {
            return post(richiesta);
        }

        /// <summary>
        /// The questions put to the assistant from <paramref name="dal"/> to <paramref name="al"/>;
        /// null when the call fails, with the reason in <paramref name="errore"/>.
        /// </summary>
        public DomandaAssistenteIaModel[] GetDomandeAssistenteIa(DateTime? dal, DateTime? al, out string errore)
        {
            return postIa(new GetDomandeAssistenteIaRequest(dal, al), out errore)?.Domande;
        }

        /// <summary>
        /// The charts, analyses and files of the answers to these questions; null when the call
        /// fails, with the reason in <paramref name="errore"/>.
        /// </summary>
        public DettaglioDomandaAssistenteIa[] GetDettagliDomandeAssistenteIa(Guid[] operationIds, out string errore)
        {
            return postIa(new GetDettagliDomandeAssistenteIaRequest(operationIds), out errore)?.Dettagli;
        }

        /// <summary>
        /// The tables of the analyses; null when the call fails, with the reason in
        /// <paramref name="errore"/> (left as it was when the call succeeds).
        /// </summary>
        public TabellaIa[] EsportaAnalisiIa(AnalisiIaModel[] analisi, ref string errore)
        {
            EsportaAnalisiIaResponse response = postIa(new EsportaAnalisiIaRequest(analisi), out string motivo);
            if (response == null)
            {
                errore = motivo;
            }
            return response?.Tabelle;
        }

        /// <summary>
        /// The order or promotion the analysis proposes; null when the call fails, with the reason
        /// in <paramref name="errore"/>.
        /// </summary>
        public PreparaPropostaIaResponse PreparaPropostaIa(AnalisiIaModel analisi, out string errore)
        {
            return postIa(new PreparaPropostaIaRequest(analisi), out errore);
        }

        /// <summary>
        /// Posts the request like post(); when it fails, <paramref name="errore"/> says why (the
        /// exception's message, or that the server did not carry it out), otherwise it is null.
        /// A server that does not know the request (404) gives no answer and no reason.
        /// </summary>
        private TResponse postIa<TResponse>(IReturn<TResponse> request, out string errore) where TResponse : ResponseBase
        {
            TResponse response = send(request, out Exception error);
            if (response != null && response.Result)
            {
                errore = null;
                return response;
            }
            // A server older than the request does not know it (404): no answer and no reason,
            // which the pages show as a server to update.
            errore = error == null ? NerpLabels._Labels.Labels.OperationFailed
                : error is WebServiceException web && web.StatusCode == 404 ? null
                : error.Message;
            return null;
        }

        #endregion LettureIa
    }
}
