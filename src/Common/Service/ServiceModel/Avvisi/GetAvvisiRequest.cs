using ServiceStack;

namespace Common.Service.ServiceModel.Avvisi
{
    /// <summary>
    /// The alerts. PrimoControllo is set on the home window's first check after the login,
    /// DallaPagina when the alerts page asks (not the home window's periodic check).
    /// </summary>
    public class GetAvvisiRequest : IReturn<GetAvvisiResponse>
    {
        public GetAvvisiRequest(bool primoControllo, bool dallaPagina)
        {
            PrimoControllo = primoControllo;
            DallaPagina = dallaPagina;
        }

        public bool PrimoControllo { get; set; }

        public bool DallaPagina { get; set; }
    }
}
