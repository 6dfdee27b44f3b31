using ServiceStack;

namespace Common.Service.ServiceModel.Avvisi
{
    /// <summary>
    /// Marks the alerts of these kinds as read.
    /// </summary>
    public class SegnaAvvisiLettiRequest : IReturn<SegnaAvvisiLettiResponse>
    {
        public SegnaAvvisiLettiRequest(TipoAvviso[] tipi)
        {
            Tipi = tipi;
        }

        public TipoAvviso[] Tipi { get; set; }
    }
}
