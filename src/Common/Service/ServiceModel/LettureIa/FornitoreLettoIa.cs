namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// The supplier as read on a document: company name and VAT number.
    /// </summary>
    public class FornitoreLettoIa
    {
        public string RagioneSociale { get; set; }

        public string PartitaIva { get; set; }
    }
}
