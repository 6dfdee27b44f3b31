namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// An analysis the assistant ran (or proposes): the tool and its JSON parameters, its number and title.
    /// </summary>
    public class AnalisiIaModel
    {
        public string Strumento { get; set; }

        public string Parametri { get; set; }

        public int Numero { get; set; }

        public string Titolo { get; set; }
    }
}
