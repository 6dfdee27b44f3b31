using Client.Services;
using Common.Enum;
using Common.Model;
using Common.Service.ServiceModel.LettureIa;
using System.Collections.Generic;
using System.Windows;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Interfaccia comune alle schede di destinazione della Lettura IA.
    /// </summary>
    internal interface IDestinazioneLetturaIa
    {
        /// <summary>
        /// Window that owns the destination sheet.
        /// </summary>
        Window Finestra { get; }
        /// <summary>
        /// Service wrapper the sheet uses for its calls.
        /// </summary>
        Service Servizio { get; }
        CR_ClientManagerService.ClientManagerService Client { get; }
        DocumentsModel Documento { get; }
        /// <summary>
        /// Document type of this destination sheet.
        /// </summary>
        DocumentType TipoScheda { get; }

        /// <summary>True se la scheda contiene gia' righe.</summary>
        bool HaRighe { get; }

        /// <summary>Imposta il fornitore del documento.</summary>
        void ImpostaFornitore(SupplierModel fornitore, bool appenaCreato);

        /// <summary>Aggiorna una riga gia' presente nella griglia.</summary>
        void AggiornaRiga(DocumentLinesModel riga);

        /// <summary>Mostra le righe nella griglia.</summary>
        void MostraRighe(List<DocumentLinesModel> righe);

        /// <summary>Compila una riga di bolla.</summary>
        void CompilaRigaBolla(DocumentLinesModel riga, DocumentsModel bolla);

        /// <summary>Carica una lettura gia' eseguita.</summary>
        void CaricaLetturaFatta(LeggiDocumentoIaResponse lettura, DocumentType da);
    }
}
