using System;
using ServiceStack;

namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// The AI readings from Dal to Al (a null end is open), of one context ("bolla", "fattura"; null for all).
    /// </summary>
    public class GetLettureIaRequest : IReturn<GetLettureIaResponse>
    {
        public GetLettureIaRequest(DateTime? dal, DateTime? al, string contesto)
        {
            Dal = dal;
            Al = al;
            Contesto = contesto;
        }

        public DateTime? Dal { get; set; }

        public DateTime? Al { get; set; }

        public string Contesto { get; set; }
    }
}
