namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// The AI credit: whether the account was found, is enabled and the service is available, the balance, the negative limit it may reach, or the problem that kept it from being read.
    /// </summary>
    public class SaldoIaResponse : ResponseBase
    {
        public bool Trovata { get; set; }

        public bool Abilitata { get; set; }

        public bool Disponibile { get; set; }

        public double Saldo { get; set; }

        public double LimiteNegativo { get; set; }

        public string Problema { get; set; }
    }
}
