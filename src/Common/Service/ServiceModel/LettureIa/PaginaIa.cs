namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// One page (file) sent to an AI reading: its file name, media type ("application/pdf",
    /// "image/jpeg" ...) and content.
    /// </summary>
    public class PaginaIa
    {
        public string NomeFile { get; set; }

        public string MediaType { get; set; }

        public byte[] Dati { get; set; }
    }
}
