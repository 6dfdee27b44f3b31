using System;
using ServiceStack;

namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// The charts, analyses and files of the answers to these questions.
    /// </summary>
    public class GetDettagliDomandeAssistenteIaRequest : IReturn<GetDettagliDomandeAssistenteIaResponse>
    {
        public GetDettagliDomandeAssistenteIaRequest(Guid[] operationIds)
        {
            OperationIds = operationIds;
        }

        public Guid[] OperationIds { get; set; }
    }
}
