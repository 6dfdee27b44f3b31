namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// One series of a chart: its name and one value per label.
    /// </summary>
    public class SerieGraficoIa
    {
        public string Nome { get; set; }

        public double[] Valori { get; set; }
    }
}
