namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// A file the assistant offers: its name and format ("xlsx", "pdf"), the analyses whose tables it holds and, for a document, its text.
    /// </summary>
    public class FileIa
    {
        public string Nome { get; set; }

        public string Formato { get; set; }

        public AnalisiIaModel[] Analisi { get; set; }

        public string Testo { get; set; }
    }
}
