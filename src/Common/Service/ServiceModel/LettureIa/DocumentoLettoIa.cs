using System.Collections.Generic;

namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// A supplier document as the AI read it. TipoDocumento is "ddt", "fattura_immediata",
    /// "fattura_accompagnatoria", "fattura_differita" or another kind (MotivoTipo says why);
    /// dates are the text read. DubbiTestata names the header fields the reading is unsure of,
    /// Avvisi holds its remarks.
    /// </summary>
    public class DocumentoLettoIa
    {
        public string TipoDocumento { get; set; }

        public string MotivoTipo { get; set; }

        public FornitoreLettoIa Fornitore { get; set; }

        public string NumeroDocumento { get; set; }

        public string DataDocumento { get; set; }

        public List<RigaLettaIa> Righe { get; set; }

        /// <summary>
        /// The packing slips a deferred invoice refers to.
        /// </summary>
        public List<DdtRichiamatoIa> DdtRichiamati { get; set; }

        /// <summary>
        /// The VAT summary: taxable amount per rate.
        /// </summary>
        public List<VoceIvaLettaIa> RiepilogoIva { get; set; }

        public List<string> DubbiTestata { get; set; }

        public List<string> Avvisi { get; set; }
    }
}
