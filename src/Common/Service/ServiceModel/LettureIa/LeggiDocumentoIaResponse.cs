namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// The outcome of an AI reading: whether it succeeded and why not, the document read, how long
    /// it took, what it cost, the credit left after it and the model (quality level) used.
    /// </summary>
    public class LeggiDocumentoIaResponse : ResponseBase
    {
        public bool Esito { get; set; }

        public string Motivo { get; set; }

        public DocumentoLettoIa Documento { get; set; }

        public double SecondiTotali { get; set; }

        public double CostoEuro { get; set; }

        public double Saldo { get; set; }

        public string Modello { get; set; }
    }
}
