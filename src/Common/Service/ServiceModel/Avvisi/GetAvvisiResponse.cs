using System;

namespace Common.Service.ServiceModel.Avvisi
{
    /// <summary>
    /// Whether the alerts are on (Attivi), when they were worked out and the alerts.
    /// </summary>
    public class GetAvvisiResponse : ResponseBase
    {
        public bool Attivi { get; set; }

        public DateTime Calcolati { get; set; }

        public AvvisoModel[] Avvisi { get; set; }
    }
}
