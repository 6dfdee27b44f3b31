using ServiceStack;

namespace Common.Service.ServiceModel.Avvisi
{
    /// <summary>
    /// Snoozes the alerts of this kind for an hour, or until tomorrow.
    /// </summary>
    public class RimandaAvvisoRequest : IReturn<RimandaAvvisoResponse>
    {
        public RimandaAvvisoRequest(TipoAvviso tipo, bool finoADomani)
        {
            Tipo = tipo;
            FinoADomani = finoADomani;
        }

        public TipoAvviso Tipo { get; set; }

        public bool FinoADomani { get; set; }
    }
}
