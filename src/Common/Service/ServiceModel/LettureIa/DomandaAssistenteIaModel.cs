using System;

namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// One question put to the AI assistant: when and by whom, the question, its answer and sources, its outcome, duration and cost, and the credit left after it.
    /// </summary>
    public class DomandaAssistenteIaModel
    {
        public Guid OperationId { get; set; }

        public DateTime QuestionDate { get; set; }

        public string UserName { get; set; }

        public string Question { get; set; }

        public string Answer { get; set; }

        public string Sources { get; set; }

        public bool Success { get; set; }

        public string Message { get; set; }

        public decimal TotalSeconds { get; set; }

        public decimal CostEur { get; set; }

        public decimal BalanceAfter { get; set; }
    }
}
