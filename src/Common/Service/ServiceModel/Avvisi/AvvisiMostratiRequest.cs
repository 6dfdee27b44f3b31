using ServiceStack;

namespace Common.Service.ServiceModel.Avvisi
{
    /// <summary>
    /// Tells the server that the alerts of these kinds were shown in the home window's panel.
    /// </summary>
    public class AvvisiMostratiRequest : IReturn<AvvisiMostratiResponse>
    {
        public AvvisiMostratiRequest(TipoAvviso[] tipi)
        {
            Tipi = tipi;
        }

        public TipoAvviso[] Tipi { get; set; }
    }
}
