namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// A packing slip a deferred invoice refers to: its number and date, as read.
    /// </summary>
    public class DdtRichiamatoIa
    {
        public string Numero { get; set; }

        public string Data { get; set; }
    }
}
