using System.Collections.Generic;

namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// One line of a document as the AI read it. TipoRiga is "merce", "reso", "omaggio", "costo" or
    /// "abbuono"; amounts are as printed (Importo is the line's net amount); Sconti are the
    /// percentage discounts, applied one after the other; AliquotaIva is a percentage (22);
    /// Lotto and Scadenza are the text read. Dubbi names the fields the reading is unsure of.
    /// </summary>
    public class RigaLettaIa
    {
        public string TipoRiga { get; set; }

        public string CodiceFornitore { get; set; }

        public string Ean { get; set; }

        public string Descrizione { get; set; }

        public double? Quantita { get; set; }

        public double? PrezzoUnitario { get; set; }

        public List<double> Sconti { get; set; }

        public double? Importo { get; set; }

        public double? AliquotaIva { get; set; }

        public string Lotto { get; set; }

        public string Scadenza { get; set; }

        public List<string> Dubbi { get; set; }
    }
}
