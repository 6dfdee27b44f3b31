namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// The assistant's answer: whether it answered (Esito) or why not (Motivo), the text, sources and data read, the charts, analyses and files, the model, duration and cost, and the credit after it.
    /// </summary>
    public class ChiediAssistenteIaResponse : ResponseBase
    {
        public bool Esito { get; set; }

        public string Motivo { get; set; }

        public string Risposta { get; set; }

        public string[] Fonti { get; set; }

        public string[] Analisi { get; set; }

        public GraficoIa[] Grafici { get; set; }

        public AnalisiIaModel[] AnalisiFatte { get; set; }

        public FileIa[] File { get; set; }

        public string Modello { get; set; }

        public double SecondiTotali { get; set; }

        public double CostoEuro { get; set; }

        public double Saldo { get; set; }

        public double LimiteNegativo { get; set; }
    }
}
