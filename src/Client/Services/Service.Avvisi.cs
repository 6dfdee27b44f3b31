using Common.Service.ServiceModel.Avvisi;

namespace Client.Services
{
    public partial class Service
    {
        #region Avvisi

        /// <summary>
        /// The alerts, or null when the call fails, with the reason in <paramref name="problema"/>.
        /// </summary>
        public GetAvvisiResponse GetAvvisi(bool primoControllo, bool dallaPagina, out string problema)
        {
            return postIa(new GetAvvisiRequest(primoControllo, dallaPagina), out problema);
        }

        /// <summary>
        /// Marks the alerts of these kinds as read: null when done, otherwise why not.
        /// </summary>
        public string SegnaAvvisiLetti(TipoAvviso[] tipi)
        {
            postIa(new SegnaAvvisiLettiRequest(tipi), out string errore);
            return errore;
        }

        /// <summary>
        /// Snoozes the alerts of this kind for an hour or until tomorrow: null when done,
        /// otherwise why not.
        /// </summary>
        public string RimandaAvviso(TipoAvviso tipo, bool finoADomani)
        {
            postIa(new RimandaAvvisoRequest(tipo, finoADomani), out string errore);
            return errore;
        }

        /// <summary>
        /// Tells the server that the alerts of these kinds were shown in the home window's panel.
        /// </summary>
        public void AvvisiMostrati(TipoAvviso[] tipi)
        {
            post(new AvvisiMostratiRequest(tipi));
        }

        /// <summary>
        /// The server's alert thresholds, or null when the call fails, with the reason in
        /// <paramref name="errore"/>.
        /// </summary>
        public ImpostazioniAvvisiResponse GetImpostazioniAvvisi(out string errore)
        {
            return postIa(new GetImpostazioniAvvisiRequest(), out errore);
        }

        /// <summary>
        /// Stores the server's alert thresholds: null when done, otherwise why not.
        /// </summary>
        public string SalvaImpostazioniAvvisi(ImpostazioniAvvisiModel impostazioni)
        {
            postIa(new SalvaImpostazioniAvvisiRequest(impostazioni), out string errore);
            return errore;
        }

        #endregion Avvisi
    }
}
