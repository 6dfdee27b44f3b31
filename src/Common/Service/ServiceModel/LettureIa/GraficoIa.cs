namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// A chart of an answer: its title, its kind ("torta" a pie, "linee" lines, any other columns), the labels and the series.
    /// </summary>
    public class GraficoIa
    {
        public string Titolo { get; set; }

        public string Tipo { get; set; }

        public string[] Etichette { get; set; }

        public SerieGraficoIa[] Serie { get; set; }
    }
}
