namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// One entry of the VAT summary read on an invoice: the rate as a percentage (22) and its
    /// taxable amount.
    /// </summary>
    public class VoceIvaLettaIa
    {
        public double Aliquota { get; set; }

        public double Imponibile { get; set; }
    }
}
