namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// The parameters of a proposal the alerts page asks for, sent as JSON in AnalisiIaModel.Parametri: the kind ("scadenza") with its days, or the items to order.
    /// </summary>
    public class ParametriAnalisiIa
    {
        public string Tipo { get; set; }

        public int? Giorni { get; set; }

        public long[] Articoli { get; set; }
    }
}
