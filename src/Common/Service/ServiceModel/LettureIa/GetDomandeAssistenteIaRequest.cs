using System;
using ServiceStack;

namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// The questions put to the assistant from Dal to Al (a null end is open).
    /// </summary>
    public class GetDomandeAssistenteIaRequest : IReturn<GetDomandeAssistenteIaResponse>
    {
        public GetDomandeAssistenteIaRequest(DateTime? dal, DateTime? al)
        {
            Dal = dal;
            Al = al;
        }

        public DateTime? Dal { get; set; }

        public DateTime? Al { get; set; }
    }
}
