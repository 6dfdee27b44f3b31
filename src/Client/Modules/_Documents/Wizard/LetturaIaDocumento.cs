/*
 * Reads a supplier packing slip or invoice through the remote AI service and writes its header and
 * lines into the purchase tab reached through IDestinazioneLetturaIa. Avvia checks the tab, the
 * credit and the chosen files, then runs the paid call in a progress worker. Riprendi instead
 * takes a response already paid for in another tab. Both continue in dopoLettura, which checks
 * document type, supplier and duplicates and links recalled packing slips, then starts
 * abbinaDoWork in a second worker to match line codes. dopoAbbinamento then asks the operator,
 * calls compila and ends in riepilogo, with the state of one reading kept in _s and _risposta.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Client.Modules._LettureIa;
using Client.Services;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Model.View;
using Common.Service.ServiceModel.LettureIa;
using NerpLabels._Labels;
using VisualApplicationFramework;
using VisualApplicationFramework.Progress_Bar;

namespace Client.Modules._Documents.Wizard;

/// <summary>
/// Lettura con intelligenza artificiale di un documento di fornitore (bolla o fattura).
/// Intestazione e righe vengono scritte nella scheda di destinazione, dove il documento
/// resta modificabile prima della conferma.
/// </summary>
sealed class LetturaIaDocumento
{
    /// <summary>Numero massimo di file di una lettura: una sola bolla o una sola fattura.</summary>
    private const int MaxFile = 10;

    /// <summary>Dimensione massima di una lettura, in byte.</summary>
    private const long MaxByte = 20971520L;

    /// <summary>Lato massimo, in pixel, di una pagina inviata in lettura.</summary>
    private const int LatoMassimo = 2000;

    /// <summary>Dimensione oltre la quale una pagina viene comunque compressa.</summary>
    private const long MaxByteImmagine = 4500000L;

    /// <summary>Scarto oltre il quale un prezzo letto è segnalato rispetto all'ultimo costo noto.</summary>
    private const double ScartoCosto = 0.30;

    /// <summary>Letture sulle quali basare il costo medio per stimare i documenti restanti.</summary>
    private const int LettureStima = 20;

    /// <summary>
    /// Destination tab, set once in the constructor: it supplies the document, the window, the
    /// service client and the callbacks that fill header and lines.
    /// </summary>
    private readonly IDestinazioneLetturaIa _d;

    /// <summary>
    /// Reused by both workers. abbinaDoWork calls Inc on it, so while that worker runs it must be
    /// the instance created in dopoLettura.
    /// </summary>
    private PopUpProgressBar _progresso;
    /// <summary>
    /// Last service response, read by rigaCosto and conCosto for seconds, cost and balance. It is
    /// null until a reading ends or Riprendi sets it, and conCosto adds nothing while it is null.
    /// </summary>
    private Common.Service.ServiceModel.LettureIa.LeggiDocumentoIaResponse _risposta;
    /// <summary>
    /// Built in dopoLettura only after the type, supplier and duplicate checks pass. Every method
    /// from agganciaBolle onward dereferences it without a null check.
    /// </summary>
    private Stato _s;

    /// <summary>
    /// Scheda dalla quale si è partiti quando la lettura è stata spostata altrove.
    /// Vuoto negli avvii normali.
    /// </summary>
    private DocumentType? _lettaDa;

    /// <summary>Costo già comunicato in un messaggio precedente: evita ripetizioni in una stessa apertura.</summary>
    private bool _costoDetto;

    public LetturaIaDocumento(IDestinazioneLetturaIa destinazione) { _d = destinazione; }

    /// <summary>Dove si applica la lettura, negli argomenti del servizio.</summary>
    private string contesto => _d.TipoScheda == DocumentType.Purchase_Invoices ? "fattura" : "bolla";

    /// <summary>
    /// Entry point from the tab. Each refusal before the worker starts returns with a warning at
    /// most, and the only paid step is the service call inside DoWork. The method returns as soon
    /// as the worker starts, and the rest goes on in RunWorkerCompleted.
    /// </summary>
    public void Avvia()
    {
        try
        {
            // A confirmed document is left unchanged and no message is shown.
            if (_d.Documento.Confirmed) return;

            // A reading goes only into a document that has no lines yet. Otherwise a warning is
            // shown and nothing else happens.
            if (_d.HaRighe)
            {
                avviso(Labels.IaOnlyEmptyDocument);
                return;
            }

            // The balance is queried before the file dialog opens. Any non-null reason from
            // problemaCredito is inserted into IaNotAvailable and no request is built.
            var problema = problemaCredito(_d.Servizio.SaldoIa());
            if (problema != null)
            {
                avviso(string.Format(Labels.IaNotAvailable, problema));
                return;
            }

            // Null means the dialog was cancelled, or a count, read or size check failed and has
            // already been reported.
            var pagine = scegliPagine();
            if (pagine == null) return;

            // A null level means the operator closed the level choice, so nothing is sent.
            var livello = SceltaLivelloIa.Scegli(_d.Finestra, Labels.IaLevelChooseReading);
            if (livello == null) return;

            // Each attempt gets a new Guid. contesto sends "fattura" for the invoices tab and
            // "bolla" for any other tab.
            var richiesta = new Common.Service.ServiceModel.LettureIa.LeggiDocumentoIaRequest
            {
                IdOperazione = Guid.NewGuid(),
                Contesto = contesto,
                Utente = Common.GlobalProperties.GlobalProperty.Instance().User,
                Livello = livello,
                Pagine = pagine
            };

            // The popup text starts at 0 seconds and is refreshed by the loop in DoWork.
            _progresso = new PopUpProgressBar(Labels.IaReadingTitle, Labels.LoadDocLine_Img.ToBitmap(), false, false, true, string.Format(Labels.IaReadingProgress, 0));
            _progresso.DoWork += (s, e) =>
            {
                var orologio = System.Diagnostics.Stopwatch.StartNew();
                // The call runs on a separate task so that the worker thread stays free to update
                // the text while waiting.
                var chiamata = System.Threading.Tasks.Task.Run(() => _d.Servizio.LeggiDocumentoIa(richiesta));

                // The task is polled every 500 ms. After 3.7 s, for example, the label reads 3
                // because the seconds are truncated to int. Inc is given 0, so only the text
                // changes.
                while (!chiamata.Wait(500))
                    _progresso.Inc(0, string.Format(Labels.IaReadingProgress, (int)orologio.Elapsed.TotalSeconds));

                // If the service call threw, Result rethrows it wrapped in an AggregateException.
                e.Result = chiamata.Result;
            };
            _progresso.RunWorkerCompleted += (s, e) =>
            {
                // An error is logged and passed on as a null response, which dopoLettura turns
                // into a failed reading with OperationFailed as the reason.
                if (e.Error != null) Common.Helper.Logger.Error(e.Error);
                dopoLettura(e.Error == null ? e.Result as Common.Service.ServiceModel.LettureIa.LeggiDocumentoIaResponse : null);
            };
            _progresso.StartWorker(null);
        }
        catch (Exception ex)
        {
            // Failures before the worker starts, such as the balance query or the dialogs, land
            // here. No cost is mentioned because nothing has been paid yet.
            Common.Helper.Logger.Error(ex);
            new PopUp(TypePopUp.Error_, Labels.OperationFailed, _d.Finestra).ShowEx();
        }
    }

    /// <summary>
    /// Sposta nella scheda giusta la lettura già costata, nel caso in cui sia stata fatta
    /// dalla scheda sbagliata. Si riprende la lettura senza rifarla ne' pagarla una seconda volta.
    /// </summary>
    public void Riprendi(Common.Service.ServiceModel.LettureIa.LeggiDocumentoIaResponse lettura, DocumentType da)
    {
        try
        {
            // Set first so that tipoAccettato refuses to move the reading a second time and
            // riepilogo names the tab it came from.
            _lettaDa = da;
            // Stored before the emptiness check so that fermata, through conCosto, can still
            // report the cost already paid.
            _risposta = lettura;

            // Stricter than Avvia: this tab must also hold an unsaved document (ID 0), besides
            // being unconfirmed and empty.
            if (_d.Documento.Confirmed || _d.Documento.ID != 0 || _d.HaRighe)
            {
                fermata(string.Format(Labels.IaOtherTabNotEmpty, nomeScheda(_d.TipoScheda)));
                return;
            }

            // Continues exactly as a fresh reading would, but without a new service call.
            dopoLettura(lettura);
        }
        catch (Exception ex)
        {
            Common.Helper.Logger.Error(ex);
            new PopUp(TypePopUp.Error_, conCosto(Labels.OperationFailed), _d.Finestra).ShowEx();
        }
    }

    #region Credito e pagine

    /// <summary>Motivo per cui la lettura non può partire, oppure null.</summary>
    private static string problemaCredito(Common.Service.ServiceModel.LettureIa.SaldoIaResponse s)
    {
        // Checks in this order: no response, a reason given by the server, account not found or
        // not enabled, service unavailable, then the balance.
        if (s == null) return Labels.IaServiceNotActive;
        if (!string.IsNullOrWhiteSpace(s.Problema)) return s.Problema;
        if (!s.Trovata || !s.Abilitata) return Labels.IaNotEnabled;
        if (!s.Disponibile) return Labels.IaServiceNotActive;
        // Balance at or below minus the allowed negative limit blocks the reading. With
        // LimiteNegativo 5, Saldo -5 gives -5 <= -5 and is blocked, while -4.99 passes.
        if (s.Saldo <= -s.LimiteNegativo) return string.Format(Labels.IaCreditExhausted, s.Saldo.ToString("0.00"));
        return null;
    }

    private PaginaIa[] scegliPagine()
    {
        string[] file;
        using (var dialogo = new OpenFileDialog())
        {
            dialogo.Filter = Labels.IaFileFilter;
            dialogo.Multiselect = true;
            dialogo.RestoreDirectory = false;
            if (dialogo.ShowDialog() != System.Windows.Forms.DialogResult.OK) return null;
            // Pages follow file names compared ordinally, ignoring case, not the selection order.
            // With names like scan2 and scan10, for example, scan10 comes before scan2.
            file = dialogo.FileNames.OrderBy(o => o, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        // Counts files, not PDF pages: 10 selected files pass and 11 are refused.
        if (file.Length > MaxFile)
        {
            avviso(string.Format(Labels.IaTooManyFiles, MaxFile));
            return null;
        }

        var pagine = new List<PaginaIa>();
        foreach (var percorso in file)
        {
            // One unreadable or undecodable file cancels the whole selection. The file name is
            // shown and nothing is sent.
            try { pagine.Add(preparaPagina(percorso)); }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
                avviso(string.Format(Labels.IaFileNotReadable, Path.GetFileName(percorso)));
                return null;
            }
        }

        // Il limite vale per tutta la lettura.
        if (pagine.Sum(s => (long)s.Dati.Length) > MaxByte)
        {
            // The limit is shown in MB: 20971520 / 1048576 = 20. The sum is taken after
            // preparaPagina, so images that were re-encoded count at their new size.
            avviso(string.Format(Labels.IaTooBig, MaxByte / 1048576));
            return null;
        }

        return pagine.ToArray();
    }

    private static PaginaIa preparaPagina(string percorso)
    {
        // The extension alone decides the handling. Anything other than .pdf, .png and .webp is
        // labelled image/jpeg and decoded with GDI+.
        var ext = Path.GetExtension(percorso).ToLowerInvariant();
        var byte_ = File.ReadAllBytes(percorso);

        // I PDF passano così come sono; le immagini, se troppo grandi o con un orientamento
        // acquisito dallo scanner, vengono ridotte e ruotate prima dell'invio.
        if (ext == ".pdf")
            return new PaginaIa { NomeFile = Path.GetFileName(percorso), MediaType = "application/pdf", Dati = byte_ };

        var mediaType = ext == ".png" ? "image/png" : ext == ".webp" ? "image/webp" : "image/jpeg";
        // WEBP non è tra i formati che GDI+ sa leggere e riscrivere in modo coerente per l'invio:
        // si manda com'è.
        if (ext == ".webp")
            return new PaginaIa { NomeFile = Path.GetFileName(percorso), MediaType = mediaType, Dati = byte_ };

        // GDI+ needs the source stream open while the image is in use, so the MemoryStream
        // encloses all the work on img.
        using (var ms = new MemoryStream(byte_))
        using (var img = Image.FromStream(ms))
        {
            // Reads the first byte of property 0x0112 when it exists, otherwise 1. The values 3, 6
            // and 8 are rotated below, and any other value only goes through the resize path.
            var rotazione = img.PropertyIdList.Contains(0x0112)
                ? img.GetPropertyItem(0x0112).Value[0]
                : 1;

            var maggiore = Math.Max(img.Width, img.Height);
            // Original bytes and media type are kept only when the value is 1, the longest side is
            // at most 2000 px and the file is at most 4,500,000 bytes. Any other case is
            // re-encoded, so a PNG may leave as image/jpeg.
            if (rotazione == 1 && maggiore <= LatoMassimo && byte_.Length <= MaxByteImmagine)
                return new PaginaIa { NomeFile = Path.GetFileName(percorso), MediaType = mediaType, Dati = byte_ };

            // The scale never enlarges: a 4000×3000 scan gives 0.5 and becomes 2000×1500, while a
            // rotated 1500×1000 photo keeps scale 1.0. Math.Max(1, …) prevents a zero side on very
            // thin images.
            var scala = Math.Min(1.0, (double)LatoMassimo / maggiore);
            using (var copia = new Bitmap(img, Math.Max(1, (int)(img.Width * scala)), Math.Max(1, (int)(img.Height * scala))))
            {
                // Rotation is applied after scaling. For 6 and 8 the width and height swap, so the
                // limit of 2000 still holds.
                switch (rotazione)
                {
                    case 3: copia.RotateFlip(RotateFlipType.Rotate180FlipNone); break;
                    case 6: copia.RotateFlip(RotateFlipType.Rotate90FlipNone); break;
                    case 8: copia.RotateFlip(RotateFlipType.Rotate270FlipNone); break;
                }
                // First throws if no JPEG encoder is registered. That exception reaches the catch
                // in scegliPagine as an unreadable file.
                var jpeg = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders().First(f => f.MimeType == "image/jpeg");
                using (var par = new System.Drawing.Imaging.EncoderParameters(1))
                using (var out_ = new MemoryStream())
                {
                    par.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 90L);
                    copia.Save(out_, jpeg, par);
                    return new PaginaIa { NomeFile = Path.GetFileName(percorso), MediaType = "image/jpeg", Dati = out_.ToArray() };
                }
            }
        }
    }
    #endregion

    #region Risposta

    /// <summary>
    /// Shared continuation of Avvia and Riprendi. After a successful reading, every later refusal
    /// ends in costoSeNonDetto or fermata, so the operator still sees what the paid reading cost.
    /// </summary>
    private void dopoLettura(Common.Service.ServiceModel.LettureIa.LeggiDocumentoIaResponse r)
    {
        try
        {
            // A null response, which comes from a worker error, becomes a failed response with
            // OperationFailed as its reason.
            if (r == null) r = new Common.Service.ServiceModel.LettureIa.LeggiDocumentoIaResponse { Esito = false, Motivo = Labels.OperationFailed };
            _risposta = r;

            // A success flag without a document counts as a failure. The message shows the reason
            // and the total seconds.
            if (!r.Esito || r.Documento == null)
            {
                new PopUp(TypePopUp.Warning,
                        string.Format(Labels.IaReadingFailed, r.Motivo, Environment.NewLine, r.SecondiTotali.ToString("0")),
                        _d.Finestra)
                    .ShowEx();
                return;
            }

            var d = r.Documento;
            // An absent list of lines becomes an empty list, so the loops in abbinaDoWork and
            // compila can iterate without null checks.
            if (d.Righe == null) d.Righe = new List<RigaLettaIa>();

            if (!tipoAccettato(d)) { costoSeNonDetto(); return; }

            var fornitore = scegliFornitore(d, out var fornitoreCreato);
            if (fornitore == null) { costoSeNonDetto(); return; }

            if (documentoGiaPresente(fornitore, d)) { costoSeNonDetto(); return; }

            // The warehouse comes from the tab's document. Esiti is computed once here and indexed
            // by line position in compila.
            _s = new Stato
            {
                Documento = d,
                Fornitore = fornitore,
                FornitoreCreato = fornitoreCreato,
                Magazzino = _d.Documento._warehouseId,
                Esiti = ControlliLetturaIa.ControllaRighe(d)
            };

            // Only a deferred invoice read in the invoices tab tries to link packing slips. A
            // failed link stops the reading after reporting the cost.
            if (d.TipoDocumento == "fattura_differita" && _d.TipoScheda == DocumentType.Purchase_Invoices)
            {
                // Senza le bolle richiamate tutti i prezzi della fattura risulterebbero diversi
                // da quelli di riferimento e i codici non arriverebbero a nessun abbinamento.
                if (!agganciaBolle()) { costoSeNonDetto(); return; }
            }

            // A second popup with no text, which abbinaDoWork advances line by line.
            _progresso = new PopUpProgressBar(Labels.IaReadingTitle, Labels.LoadDocLine_Img.ToBitmap(), false, false, false, "");
            _progresso.DoWork += abbinaDoWork;
            _progresso.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                {
                    Common.Helper.Logger.Error(e.Error);
                    new PopUp(TypePopUp.Error_, conCosto(Labels.OperationFailed), _d.Finestra).ShowEx();
                    return;
                }
                // Runs back on the calling side once matching is finished, and continues with the
                // operator's choices.
                dopoAbbinamento();
            };
            _progresso.StartWorker(null);
        }
        catch (Exception ex)
        {
            // An exception anywhere in the checks is reported with the cost, because the reading
            // has already been paid.
            Common.Helper.Logger.Error(ex);
            new PopUp(TypePopUp.Error_, conCosto(Labels.OperationFailed), _d.Finestra).ShowEx();
        }
    }

    /// <summary>
    /// Una bolla si legge solo dalla scheda delle bolle e una fattura solo da quella delle
    /// fatture. Se la lettura è partita dalla scheda sbagliata si può spostarla nella giusta
    /// senza rifarla.
    /// </summary>
    private bool tipoAccettato(DocumentoLettoIa d)
    {
        var tipoScheda = schedaDelTipo(d.TipoDocumento);
        // The reason the service gave for the type is wrapped in parentheses for the messages, or
        // left empty.
        var motivo = string.IsNullOrWhiteSpace(d.MotivoTipo) ? "" : " (" + d.MotivoTipo.Trim() + ")";
        // A type that maps to no tab means the file is not a supplier document, and the reading
        // stops.
        if (tipoScheda == null)
        {
            fermata(string.Format(Labels.IaNotSupplierDocument, motivo));
            return false;
        }
        if (tipoScheda == _d.TipoScheda) return true;

        if (_lettaDa != null) return false; // La lettura è già stata spostata: non si rimbalza tra le schede.
        // False is returned whether or not the operator accepts, because this tab never loads the
        // other type. On acceptance caricaInAltraScheda hands over the same response.
        if (chiedi(string.Format(Labels.IaLoadAsOther, ControlliLetturaIa.TipoDocumentoTesto(d.TipoDocumento), motivo,
                nomeScheda(_d.TipoScheda), nomeScheda(tipoScheda.Value))))
            caricaInAltraScheda(tipoScheda.Value);
        return false;
    }

    private static DocumentType? schedaDelTipo(string tipo)
    {
        // Maps the service's type strings to a tab. Any other value, null included, returns null,
        // which tipoAccettato treats as an unsupported document.
        switch (tipo)
        {
            case "ddt": return DocumentType.DDT_Purchase;
            case "fattura_immediata":
            case "fattura_accompagnatoria":
            case "fattura_differita": return DocumentType.Purchase_Invoices;
            default: return null;
        }
    }

    private static string nomeScheda(DocumentType tipo)
    {
        return tipo == DocumentType.Purchase_Invoices ? Labels.IaTargetInvoice : Labels.IaTargetPackingSlip;
    }

    /// <summary>
    /// Apre la scheda giusta e vi copia la lettura, così il documento resta una
    /// bolla o una fattura.
    /// </summary>
    private void caricaInAltraScheda(DocumentType tipo)
    {
        // If the window is not a PageAncestral, page is null, the loop never runs and the error
        // message is shown directly.
        var page = _d.Finestra as PageAncestral;
        var fattura = tipo == DocumentType.Purchase_Invoices;
        // Index 1 uses the base name ending in 0, for example Wizard_SuppInvoice0. Indexes 2 to 5
        // append _Ia2 to _Ia5.
        var nomeWindow = (fattura ? "Wizard_SuppInvoice" : "Wizard_SuppPackingSlip") + "0";

        // Se la prima finestra è già aperta se ne prova un'altra, fino a cinque.
        for (var i = 1; page != null && i <= 5; i++)
        {
            var nome = i == 1 ? nomeWindow : nomeWindow + "_Ia" + i;
            // A name already among the open windows is skipped, and the next index is tried.
            if (Common.GlobalProperties.GlobalProperty.Instance().OpenWindows.ContainsKey(nome)) continue;

            var testata = new DocumentsModel(tipo);
            // The warehouse of this tab is carried over so that the target matches items in the
            // same warehouse.
            if (_d.Documento._warehouseId != 0) testata._warehouseId = _d.Documento._warehouseId;
            var aperta = fattura
                ? page.ShowWindows(typeof(Wizard_SuppInvoice), nome, new object[] { testata, Labels.EditSuppInvoice, Labels.SuppInvoice_Img.ToBitmap(), _d.Client, _d.Servizio })
                : page.ShowWindows(typeof(Wizard_SuppPackingSlip), nome, new object[] { testata, Labels.EditSuppPackingSlip, Labels.SuppPackingSlip_Img.ToBitmap(), _d.Client, _d.Servizio });

            var dest = aperta as IDestinazioneLetturaIa;
            // The target is used only if it holds an unsaved, unconfirmed and empty document: the
            // same conditions Riprendi checks when the reading arrives.
            if (dest != null && dest.Documento.ID == 0 && !dest.Documento.Confirmed && !dest.HaRighe)
            {
                _costoDetto = true; // il costo compare nel riepilogo di quella scheda
                // This tab's type is passed along so that the target knows where the reading came
                // from and will not move it again.
                dest.CaricaLetturaFatta(_risposta, _d.TipoScheda);
                return;
            }

            // Una scheda della stessa specie con un documento già in corso lascia comunque
            // provare con l'indice successivo; un esito nullo, invece, vuol dire che non se
            // ne può aprire nessuna.
            if (aperta == null) break;
        }

        // Reached when page is null, when ShowWindows returns null, or when none of the five names
        // gives a usable tab.
        new PopUp(TypePopUp.Error_, conCosto(string.Format(Labels.IaOtherTabNotOpened, nomeScheda(tipo))), _d.Finestra).ShowEx();
    }

    /// <summary>
    /// Anagrafica del documento: quella trovata per partita IVA, poi quella della scheda,
    /// quella con lo stesso nome, una da creare o, in ultimo, una scelta dall'operatore.
    /// </summary>
    private SupplierModel scegliFornitore(DocumentoLettoIa d, out bool creato)
    {
        creato = false;
        var nome = (d.Fornitore?.RagioneSociale ?? "").Trim();
        var piva = normalizzaPiva(d.Fornitore?.PartitaIva);

        // The full supplier list is loaded once and searched in memory. A null result counts as
        // empty.
        var fornitori = _d.Servizio.GetSuppliers(new SuppliersFilter("") { All = true }) ?? new SupplierModel[] { };

        // The tab's supplier is looked up in the list by ID. If it is not there, the document's
        // own Supplier object is used.
        var diSchede = _d.Documento._suppId != 0
            ? fornitori.FirstOrDefault(f => f.ID == _d.Documento._suppId) ?? _d.Documento.Supplier
            : null;

        // Without a VAT number that survives normalisation, there is no VAT lookup at all.
        var perPiva = piva == ""
            ? null
            : fornitori.FirstOrDefault(f => normalizzaPiva(f.VatNumber) == piva);

        if (perPiva != null)
        {
            // A VAT match that differs from the tab's supplier needs confirmation. Refusing
            // returns null, and the reading stops with no further message.
            if (diSchede != null && diSchede.ID != perPiva.ID)
            {
                if (!chiedi(string.Format(Labels.IaSupplierIsAnother, perPiva.Society, d.Fornitore?.PartitaIva, diSchede.Society)))
                    return null;
            }
            return perPiva;
        }

        // With no VAT match, the tab's supplier wins. Otherwise a supplier with the same name is
        // taken, and because false sorts before true, one without a VAT number comes first.
        var scelto = diSchede ?? fornitori
            .Where(f => stessoNome(f.Society, nome))
            .OrderBy(o => normalizzaPiva(o.VatNumber) != "")
            .FirstOrDefault();

        if (scelto != null)
        {
            if (!fornitoreVerificato(scelto, d)) return null;
            return scelto;
        }

        // A VAT number was read but matches no supplier. A new supplier can be created only if a
        // name was also read.
        if (piva != "")
        {
            if (nome == "")
            {
                fermata(Labels.IaNoSupplier);
                return null;
            }
            if (!chiedi(string.Format(Labels.IaCreateSupplierOnly, nome, d.Fornitore?.PartitaIva))) return null;

            var nuovo = creaFornitore(nome, piva);
            if (nuovo == null) return null;
            creato = true;

            if (!fornitoreVerificato(nuovo, d)) return null;
            return nuovo;
        }

        // No VAT number was read. A supplier is created only with a name and the operator's
        // consent, with an empty VAT number, and the VAT check is skipped.
        if (nome != "" && chiedi(string.Format(Labels.IaCreateSupplier, nome, d.Fornitore?.PartitaIva)))
        {
            var nuovo = creaFornitore(nome, piva);
            if (nuovo == null) return null;
            creato = true;
            return nuovo;
        }

        // Last resort: a list of all suppliers sorted by name, bound to ID and Testo.
        var to = new PopUp(TypePopUp.List, Labels.IaChooseSupplier, _d.Finestra);
        var combo = to.ControlWrapPanel.AddComboBox(Labels.Supplier);
        combo.AddSource(fornitori.OrderBy(o => o.Society).Select(s => new ab<long, string>(s.ID, s.Society)).ToList(), "ID", "Testo");
        to.ShowEx();
        if (to.DialogResult.GetValueOrDefault() && combo.SelectedValue != null)
        {
            var id = Convert.ToInt64(combo.SelectedValue);
            // First cannot fail here, because the chosen ID comes from the same list.
            return fornitori.First(f => f.ID == id);
        }

        fermata(Labels.IaNoSupplier);
        return null;
    }

    /// <summary>
    /// Un nome simile da solo non basta: prima di abbinare un fornitore esistente l'operatore
    /// vede la partita IVA sua e quella del documento.
    /// </summary>
    private bool fornitoreVerificato(SupplierModel f, DocumentoLettoIa d)
    {
        // Passes when no VAT number was read or both match after normalisation. Otherwise a
        // supplier with a different VAT number stops the reading, and one without a VAT number
        // passes only on an identical name.
        var letta = normalizzaPiva(d.Fornitore?.PartitaIva);
        if (letta == "" || normalizzaPiva(f.VatNumber) == letta) return true;

        var nome = (d.Fornitore?.RagioneSociale ?? "").Trim();
        if (normalizzaPiva(f.VatNumber) != "")
            fermata(string.Format(Labels.IaSupplierVatMismatch, nome, d.Fornitore?.PartitaIva, f.Society, f.VatNumber));
        else if (stessoNome(f.Society, nome)) return true;
        else
            fermata(string.Format(Labels.IaSupplierNoVat, f.Society, nome, d.Fornitore?.PartitaIva));
        return false;
    }

    private static bool stessoNome(string anagrafica, string letto)
    {
        // An empty read name never matches. Otherwise the comparison ignores case and surrounding
        // spaces.
        return !string.IsNullOrWhiteSpace(letto) && string.Equals(anagrafica?.Trim(), letto.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    private SupplierModel creaFornitore(string nome, string piva)
    {
        // Saved with country IT, the _IsImport flag, and creation and update stamps from the
        // current user and time.
        var nuovo = _d.Servizio.AddOrUpdateSupplier(new SupplierModel
        {
            Society = nome,
            VatNumber = piva,
            Country = "IT",
            CreatedBy = Common.GlobalProperties.GlobalProperty.Instance().User,
            CreationDate = DateTime.Now,
            UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User,
            UpdateDate = DateTime.Now,
            Rebilling = false,
            RebillingForId = null,
            _IsImport = true
        });

        // A result with ID 0 counts as a failed save, just like null.
        if (nuovo == null || nuovo.ID == 0)
        {
            new PopUp(TypePopUp.Error_, conCosto(Labels.AddOrUpdateError), _d.Finestra).ShowEx();
            return null;
        }
        return nuovo;
    }

    /// <summary>
    /// Il documento risulta nel programma solo se ha lo stesso numero di quello appena letto.
    /// Riconoscerlo dal fornitore e dalla data, per non riferire numeri a caso a un altro
    /// documento con lo stesso codice.
    /// </summary>
    private bool documentoGiaPresente(SupplierModel fornitore, DocumentoLettoIa d)
    {
        // Without a read number, nothing is looked up and the document is treated as new.
        if (string.IsNullOrWhiteSpace(d.NumeroDocumento)) return false;
        var data = ControlliLetturaIa.Data(d.DataDocumento);
        // Searches for the exact code among documents of this tab's type from the same supplier.
        var risposta = _d.Servizio.GetDocuments(new DocumentsFilter(false, _d.TipoScheda)
        {
            ExactCode = true,
            DocumentCode = d.NumeroDocumento.Trim(),
            SupplierId = fornitore.ID
        });

        // The tab's own document is excluded. The date is compared only when the read date parses,
        // so number 123 dated 5 March matches only another 123 dated 5 March.
        var gia = (risposta?.DocumentsModels ?? new DocumentsModel[] { })
            .Where(w => w.ID != _d.Documento.ID && (!data.HasValue || w.Date.Date == data.Value.Date))
            .ToArray();

        if (gia.Length == 0) return false;

        fermata(string.Format(Labels.IaDocumentAlreadyPresent, _d.TipoScheda == DocumentType.Purchase_Invoices ? Labels.IaTargetInvoice : Labels.IaTargetPackingSlip,
            d.NumeroDocumento, data.HasValue ? data.Value.ToString("d") : ""));
        return true;
    }

    /// <summary>
    /// Lega la fattura differita alle bolle che richiama: devono essere confermate e non
    /// ancora associate ad altre fatture.
    /// </summary>
    private bool agganciaBolle()
    {
        // No recalled slips means nothing to link. The invoice then loads its own goods lines.
        var richiamati = _s.Documento.DdtRichiamati ?? new List<DdtRichiamatoIa>();
        if (richiamati.Count == 0) return true;

        var risposta = _d.Servizio.GetDocuments(new DocumentsFilter(false, DocumentType.DDT_Purchase, false, true)
        {
            SupplierId = _s.Fornitore.ID
        });
        var candidati = risposta?.DocumentsModels ?? new DocumentsModel[] { };

        var problemi = new List<string>();
        var mancanti = new List<string>();
        foreach (var rif in richiamati)
        {
            var data = ControlliLetturaIa.Data(rif.Data);
            var etichetta = data.HasValue ? string.Format("{0} ({1:d})", rif.Numero, data.Value) : rif.Numero;
            // Numbers are compared after normalizzaNumero, so 00123/A and 123-A match. Among
            // several matches, a confirmed slip not yet associated is tried first.
            var bolla = candidati
                .Where(w => normalizzaNumero(w.DocumentCode) == normalizzaNumero(rif.Numero) &&
                            (!data.HasValue || w.Date.Date == data.Value.Date))
                .OrderByDescending(o => o.Confirmed && !(o.Associated ?? false))
                .FirstOrDefault();

            // A missing slip is only collected. An unconfirmed or already associated slip is a
            // blocking problem.
            if (bolla == null) { mancanti.Add(etichetta); continue; }
            if (!bolla.Confirmed) { problemi.Add(string.Format(Labels.XmlPackingSlipNotConfirmed, etichetta)); continue; }
            if (bolla.Associated == true) { problemi.Add(string.Format(Labels.XmlPackingSlipAssociated, etichetta)); continue; }
            // The same slip recalled twice is added only once.
            if (!_s.Bolle.Any(a => a.ID == bolla.ID)) _s.Bolle.Add(bolla);
        }

        // Blocking problems are reported before missing slips, and stop the reading.
        if (problemi.Any())
        {
            fermata(string.Format(Labels.IaDeferredProblem, string.Join(Environment.NewLine, problemi)));
            return false;
        }
        // Missing slips stop the reading only if at least one other slip was found. If none is
        // found, the invoice goes ahead as an ordinary one with its own goods lines.
        if (_s.Bolle.Any() && mancanti.Any())
        {
            fermata(string.Format(Labels.IaDeferredMissing, string.Join(", ", mancanti)));
            return false;
        }

        // Set when slips were recalled but none was found, so riepilogo can report it.
        _s.NessunaBolla = !_s.Bolle.Any();
        return true;
    }

    /// <summary>
    /// Goods, returns and free samples count as goods. Costs, rebates and any other type do not.
    /// </summary>
    private static bool merce(RigaLettaIa r) => r.TipoRiga == "merce" || r.TipoRiga == "reso" || r.TipoRiga == "omaggio";

    /// <summary>Righe di merce da abbinare: nessuna se la fattura richiama bolle, che la contengono già.</summary>
    private IEnumerable<RigaLettaIa> righeMerceDaCaricare()
    {
        // When slips are linked their lines already cover the goods, so no goods line is matched
        // or loaded.
        return _s.Bolle.Any() ? Enumerable.Empty<RigaLettaIa>() : _s.Documento.Righe.Where(merce);
    }
    #endregion

    #region Abbinamento e righe

    /// <summary>Confronta i codici con l'anagrafica: il codice del fornitore e il barcode per primi.</summary>
    private void abbinaDoWork(object sender, DoWorkEventArgs e)
    {
        // Step per line: 4 lines give 25 each. With no lines the loop does not run, so the value
        // 100 is never used.
        var righe = righeMerceDaCaricare().ToList();
        var incremento = righe.Count == 0 ? 100 : 100.0 / righe.Count;

        foreach (var r in righe)
        {
            try
            {
                ViewItemReferenceModel item = null;
                var codiceFornitore = (r.CodiceFornitore ?? "").Trim();
                var ean = (r.Ean ?? "").Trim();

                // The supplier's code is tried first. The barcode is tried only when the code is
                // empty or finds nothing.
                if (codiceFornitore != "")
                    item = _d.Servizio.GetViewItemReference(_s.Fornitore.ID, _s.Magazzino, codiceFornitore, null, null, null);

                if (item == null && ean != "")
                    item = _d.Servizio.GetViewItemReference(_s.Fornitore.ID, _s.Magazzino, null, null, ean, null);

                if (item != null)
                    _s.Abbinate[r] = item;
                // Nessun abbinamento: si cerca l'articolo dal barcode per proporne il riferimento.
                else if (ean != "")
                {
                    // The item found by barcode is kept apart in SenzaCodice. It becomes a match
                    // only if the operator accepts creating references in dopoAbbinamento.
                    var trovato = CodiciFornitore.ArticoloDalBarcode(_d.Servizio, ean);
                    if (trovato != null) _s.SenzaCodice[r] = trovato;
                }
            }
            catch (Exception ex)
            {
                // A failure on one line is logged, the line stays unmatched and the loop goes on.
                Common.Helper.Logger.Error(ex);
            }

            _progresso.Inc(incremento, r.Descrizione ?? "");
        }
    }

    /// <summary>
    /// Abbinamenti proposti in un colpo solo, scelte dell'operatore, quindi inserimento,
    /// compilazione del documento e infine il riepilogo con costo e credito residuo.
    /// </summary>
    private void dopoAbbinamento()
    {
        try
        {
            // Gli articoli trovati dal barcode ricevono tutti insieme il riferimento del fornitore.
            if (_s.SenzaCodice.Any() && chiedi(string.Format(Labels.IaCreateReferences, _s.SenzaCodice.Values.Select(s => s.ID).Distinct().Count())))
            {
                // The question counts distinct items, so three lines pointing to two items ask
                // about 2. ToList takes a snapshot, and a null from Associa leaves that line
                // unmatched.
                foreach (var coppia in _s.SenzaCodice.ToList())
                {
                    var ref_ = CodiciFornitore.Associa(_d.Servizio, _s.Fornitore.ID, _s.Magazzino, coppia.Value, coppia.Key.CodiceFornitore);
                    if (ref_ != null) _s.Abbinate[coppia.Key] = ref_;
                }
            }

            // Recomputed after the barcode step, so only lines that are still unmatched are
            // offered.
            var daAbbinare = righeMerceDaCaricare().Where(w => !_s.Abbinate.ContainsKey(w)).ToList();
            if (daAbbinare.Any() && chiedi(string.Format(Labels.IaMatchNow, daAbbinare.Count)))
            {
                foreach (var riga in daAbbinare)
                {
                    // Searches with the first word of at least 3 characters: "Cassa acqua 6x1,5L"
                    // searches "Cassa". With no such word the search starts empty.
                    var cercato = (riga.Descrizione ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(f => f.Length >= 3) ?? "";
                    var discover = new ClientModule.CS_ObjectProviders.Discovery.DiscoveryItem(System.Windows.Controls.SelectionMode.Single, _d.Client, cercato, null, _s.Magazzino);
                    discover.ShowEx();
                    // Cancelling a search asks whether to continue. No stops the remaining lines,
                    // which stay without an item.
                    if (discover.DialogResult.GetValueOrDefault() && discover.SelectedItem != null)
                    {
                        var ref_ = CodiciFornitore.Associa(_d.Servizio, _s.Fornitore.ID, _s.Magazzino, discover.SelectedItem, riga.CodiceFornitore);
                        if (ref_ != null) _s.Abbinate[riga] = ref_;
                    }
                    else if (!chiedi(Labels.XmlMatchContinue))
                        break;
                }
            }

            // Runs whether or not the operator matched anything, so unmatched lines are loaded
            // without an item.
            compila();
        }
        catch (Exception ex)
        {
            Common.Helper.Logger.Error(ex);
            new PopUp(TypePopUp.Error_, conCosto(Labels.OperationFailed), _d.Finestra).ShowEx();
        }
    }

    /// <summary>Scrive nella testata e nelle righe con la stessa struttura degli altri caricamenti.</summary>
    private void compila()
    {
        var d = _s.Documento;

        // Also tells the tab whether the supplier was just created.
        _d.ImpostaFornitore(_s.Fornitore, _s.FornitoreCreato);

        // A read number replaces the document code and clears NumerationID.
        if (!string.IsNullOrWhiteSpace(d.NumeroDocumento)) { _d.Documento.DocumentCode = d.NumeroDocumento.Trim(); _d.Documento.NumerationID = null; }
        var data = ControlliLetturaIa.Data(d.DataDocumento);
        // An unreadable date leaves the tab's date unchanged.
        if (data.HasValue) _d.Documento.Date = data.Value;

        // The supplier's default payment is applied only in the invoices tab, and only when no
        // payment is set.
        if (_d.TipoScheda == DocumentType.Purchase_Invoices && _d.Documento.PaymentTypeId == null && _s.Fornitore.DefaultPayment != null)
            _d.Documento.PaymentTypeId = _s.Fornitore.DefaultPayment;
        _d.Documento.DataChanged(false);

        var righeSenzaArticolo = new List<DocumentLinesModel>();
        var righe = new List<DocumentLinesModel>();
        var nonCaricate = 0;
        // Index i pairs each read line with _s.Esiti[i]. Goods lines skipped because of linked
        // slips are only counted.
        for (var i = 0; i < d.Righe.Count; i++)
        {
            var r = d.Righe[i];
            if (_s.Bolle.Any() && merce(r)) { nonCaricate++; continue; }

            var riga = rigaDaLettura(r, _s.Esiti[i]);
            // Item-type lines without an item are kept apart and placed first in the final list.
            if (riga.DocLineType.GetUDocLineTypesAtt().IsItemsType && riga.ItemId == null) righeSenzaArticolo.Add(riga);
            else righe.Add(riga);
        }

        // Con le bolle richiamate il riepilogo delle aliquote letto si confronta, aliquota per
        // aliquota, con le righe delle bolle e con quelle caricate: lo scarto diventa una riga
        // di rettifica da verificare.
        double rettifica = 0;
        var righeRect = 0;
        if (_s.Bolle.Any())
        {
            // Per-rate balance keyed by the rate rounded to 4 decimals, so 0.22 from different
            // sources lands on one key.
            Dictionary<double, double> diff = new Dictionary<double, double>();

            void add(double iva, double importo) { var k = Math.Round(iva, 4); diff[k] = (diff.ContainsKey(k) ? diff[k] : 0) + importo; }
            // The read summary adds taxable amounts; slip lines and loaded lines subtract them. If
            // the summary reads 100.00 at 22% and slip lines total 90.00 with a cost line of 8.00,
            // 2.00 is left over.
            foreach (var v in d.RiepilogoIva ?? new List<VoceIvaLettaIa>()) add(v.Aliquota / 100.0, v.Imponibile);

            foreach (var b in _s.Bolle)
            {
                // Each linked slip gets a text line in the document, filled by the tab.
                var sintetica = new DocumentLinesModel { DocLineType = DocumentLineType.TextLine };
                _d.CompilaRigaBolla(sintetica, b);
                righe.Add(sintetica);

                // The slip is reloaded in full to get its lines. A null result contributes
                // nothing.
                var letta = _d.Servizio.GetDocument(b.ID, true)?.DocumentModel;
                foreach (var x in letta?.DocLinesModel ?? new List<DocumentLinesModel>()) add(x.VatValue, -x.TotalLineNoVat);
            }
            // Text lines are excluded, which also covers the slip header lines added above.
            foreach (var x in righe.Where(w => w.DocLineType != DocumentLineType.TextLine)) add(x.VatValue, -x.TotalLineNoVat);

            // Without a read summary there is no rectification, whatever diff holds. Remainders
            // that round to less than 0.01 are ignored.
            if ((d.RiepilogoIva ?? new List<VoceIvaLettaIa>()).Any())
                foreach (var voce in diff.Where(w => Math.Abs(Math.Round(w.Value, 2)) >= 0.01))
                {
                    // A positive remainder becomes a charge and a negative one a rebate, with
                    // quantity 1 at the absolute amount. The 2.00 from the example gives one
                    // charge of 2.00 at 22%.
                    var riga = new DocumentLinesModel
                    {
                        DocLineType = voce.Value > 0 ? DocumentLineType.Charges_Expenses : DocumentLineType.Credit_Rebate,
                        Quantity = 1,
                        BaseUnitPrice = Math.Round(Math.Abs(voce.Value), 2),
                        VatValue = voce.Key,
                        Description = string.Format(Labels.XmlRectificationLine, Math.Round(voce.Key * 100, 2)),
                        Info = "[IA da verificare] " + string.Format(Labels.IaSummaryRectification, Math.Abs(voce.Value).ToString("0.00"))
                    };
                    // Called before TotalLineNoVat is read on the next lines.
                    _d.AggiornaRiga(riga);
                    righe.Add(riga);
                    rettifica += riga.TotalLineNoVat;
                    righeRect++;
                }
        }

        // Lines without an item come first, then the rest in reading order with slip and
        // rectification lines at the end.
        var tutte = righeSenzaArticolo.Concat(righe).ToList();
        _d.MostraRighe(tutte);
        riepilogo(tutte, righeSenzaArticolo.Count, nonCaricate, rettifica, righeRect);
    }

    private DocumentLinesModel rigaDaLettura(RigaLettaIa r, ControlliLetturaIa.EsitoRiga esito)
    {
        DocumentLineType tipo;
        // Unknown types, "merce" among them, fall back to Sale_Purchase.
        switch (r.TipoRiga)
        {
            case "reso": tipo = DocumentLineType.Return; break;
            case "omaggio": tipo = DocumentLineType.Sample_Free; break;
            case "costo": tipo = DocumentLineType.Charges_Expenses; break;
            case "abbuono": tipo = DocumentLineType.Credit_Rebate; break;
            default: tipo = DocumentLineType.Sale_Purchase; break;
        }

        var merce = LetturaIaDocumento.merce(r);
        // The sign of the quantity is dropped and a missing value counts as 1. A goods line read
        // as 0 gets 1, and every non-goods line gets 1.
        var quantita = Math.Abs(r.Quantita ?? 1);
        var riga = new DocumentLinesModel
        {
            DocLineType = tipo,
            Quantity = merce ? (quantita == 0 ? 1 : quantita) : 1,
            Description = r.Descrizione,
            Lot = LottiScadenze.Lotto(r.Lotto),
            Expiration = LottiScadenze.Scadenza(r.Scadenza)
        };

        // Articolo abbinato: codice, descrizione, prezzi e varianti vengono dall'anagrafica.
        ViewItemReferenceModel abbinamento = null;
        if (merce && _s.Abbinate.TryGetValue(r, out abbinamento))
        {
            // If the variant check fails, abbinamento is cleared and the line is handled as
            // unmatched.
            var (esiste, variante) = SolteRel.Utility.UtilityModules.GetItemVariants(abbinamento, _d.Servizio, _d.Client);
            if (esiste)
            {
                abbinamento.setItemVariantStock(variante);
                riga.ItemId = abbinamento.ItemId;
                riga.ItemCode = abbinamento.ItemCode;
                riga.ItemReferenceId = abbinamento.ID;
                riga.ItemReference = abbinamento.Reference;
                riga.Description = abbinamento.Description;
                riga._sellPrice = abbinamento.Price;
                riga._lastCost = abbinamento.LastPrice;
                riga.UM = abbinamento.UM;
                riga.Variant1 = abbinamento.SelectedVariant?.ItemVariantLine1ID;
                riga.Variant2 = abbinamento.SelectedVariant?.ItemVariantLine2ID;
            }
            else
                abbinamento = null;
        }

        // Senza articolo si conserva il codice letto, che permetterà poi di creare il
        // riferimento fornitore.
        if (merce && riga.ItemId == null)
            riga.ItemReference = !string.IsNullOrWhiteSpace(r.CodiceFornitore) ? r.CodiceFornitore : r.Ean;

        // Gli omaggi non hanno prezzo.
        if (tipo == DocumentLineType.Sample_Free)
            riga.BaseUnitPrice = 0;
        else if (!merce)
            // Costi e abbuoni: l'importo della riga o, in mancanza, il prezzo unitario.
            riga.BaseUnitPrice = Math.Abs(r.Importo ?? r.PrezzoUnitario ?? 0);
        else if (r.PrezzoUnitario != null)
        {
            // For goods, the read unit price and its discounts come first, then amount divided by
            // quantity (24.00 over 6 gives 4.00), then the matched item's list price.
            riga.BaseUnitPrice = Math.Abs(r.PrezzoUnitario.Value);
            riga.DiscountApplyed = ControlliLetturaIa.ScontiPerScheda(r.Sconti);
        }
        else if (r.Importo != null && riga.Quantity > 0)
            riga.BaseUnitPrice = Math.Abs(r.Importo.Value) / riga.Quantity;
        else if (abbinamento != null)
        {
            riga.BaseUnitPrice = abbinamento.ListPrice;
            // Recorded so that riepilogo can warn that some prices come from the price list.
            _s.PrezziDaListino = true;
        }

        // A read rate is stored as a fraction, 22 giving 0.22. Otherwise the item's rate is used,
        // or 0.
        riga.VatValue = r.AliquotaIva != null ? Math.Round(r.AliquotaIva.Value / 100.0, 4) : (abbinamento?.VatValue ?? 0);

        // Called before TotalLineNoVat and UnitPrice are read below.
        _d.AggiornaRiga(riga);

        // Il netto della riga deve coincidere con l'importo letto: se non coincide il prezzo si
        // ricava dall'importo e, se la quantità è stata arrotondata, lo si segnala.
        var controlli = new List<string>();
        var importoLetto = Math.Abs(r.Importo ?? 0);
        // Applies to paid goods lines with a read amount whose net differs by a cent or more.
        // Quantity 3 at 3.33 gives 9.99 against 10.00, so the price becomes 3.3333 and discounts
        // are cleared.
        if (merce && tipo != DocumentLineType.Sample_Free && r.Importo != null && riga.Quantity > 0 && Math.Abs(Math.Abs(riga.TotalLineNoVat) - importoLetto) >= 0.01)
        {
            // Noted when the line's quantity differs from the read one, as with a read 0 that
            // became 1.
            if (Math.Abs(riga.Quantity - quantita) > 0.0001)
                controlli.Add(string.Format(Labels.IaChkQuantityRounded, quantita.ToString("0.###"), riga.Quantity.ToString("0.###")));

            riga.BaseUnitPrice = importoLetto / (double)riga.Quantity;
            riga.DiscountApplyed = "";
            _d.AggiornaRiga(riga);
        }

        if (merce && riga.ItemId == null) controlli.Add(Labels.IaChkItemNotFound);
        if (merce && abbinamento != null && !descrizioniSimili(r.Descrizione, abbinamento.Description))
            controlli.Add(string.Format(Labels.IaChkDescriptionDiffers, abbinamento.Description));

        if (tipo == DocumentLineType.Sale_Purchase)
        {
            // Flagged when the last cost is above zero and the unit price differs from it by more
            // than 30%. Against 10.00, a price of 13.50 (0.35) is flagged and 12.90 (0.29) is not.
            if ((riga._lastCost ?? 0) > 0 && riga.UnitPrice > 0 && Math.Abs(riga.UnitPrice - riga._lastCost.Value) / riga._lastCost.Value > ScartoCosto)
                controlli.Add(string.Format(Labels.IaChkPriceFarFromCost, riga.UnitPrice.ToString("0.00##"), (riga._lastCost.Value).ToString("0.00##")));
        }

        // These checks are appended to the line's entry in _s.Esiti, so they add to the checks
        // computed in dopoLettura.
        foreach (var c in controlli) esito.Controlli.Add(c);

        // Lines still in doubt get one prefix in Info. Lines whose doubts were all confirmed get
        // the other one.
        if (esito.DaVerificare) riga.Info = "[IA da verificare] " + esito.Motivo();
        else if (esito.DubbiConfermati.Count > 0) riga.Info = "[IA verificata] " + esito.Motivo();

        return riga;
    }

    /// <summary>Una parola in comune a partire dai primi caratteri basta: le descrizioni letta e in anagrafica raccontano la stessa cosa con parole diverse.</summary>
    private static bool descrizioniSimili(string letta, string anagrafica)
    {
        // Words are runs of 3 or more A–Z or 0–9 characters after upper-casing, so accented
        // letters split words. A description with no such words counts as similar.
        List<string> parole(string s) => Regex.Matches((s ?? "").ToUpperInvariant(), "[A-Z0-9]{3,}").Cast<Match>().Select(m => m.Value).ToList();
        var l = parole(letta);
        var a = parole(anagrafica);
        if (l.Count == 0 || a.Count == 0) return true;
        // Two words match when they share their first n characters, n being the shorter length,
        // and n is at least 4. Below 4 they must be equal: BISCOTTI and BISC match, OLIO and OLIVE
        // do not.
        return l.Any(x => a.Any(y => { var n = Math.Min(x.Length, y.Length); return n < 4 ? x == y : x.Substring(0, n) == y.Substring(0, n); }));
    }
    #endregion

    #region Costo e avvisi

    private void riepilogo(List<DocumentLinesModel> righe, int senzaArticolo, int nonCaricate,
        double rettifica, int righeRettifica)
    {
        var d = _s.Documento;
        var data = ControlliLetturaIa.Data(d.DataDocumento);

        var messaggio = new List<string>
        {
            string.Format(Labels.IaSummaryRead,
                ControlliLetturaIa.TipoDocumentoTesto(d.TipoDocumento), d.NumeroDocumento,
                data.HasValue ? data.Value.ToString("d") : d.DataDocumento, righe.Count)
        };
        // Counts the lines the tab has marked as still to verify.
        var daVerificareNelleRighe = righe.Count(c => c._iaDaVerificare);
        if (daVerificareNelleRighe > 0) messaggio.Add(string.Format(Labels.IaSummaryToCheck, daVerificareNelleRighe));

        // Header checks run against today's date, and the fields the service flagged as uncertain
        // are added to them. Distinct removes repeated texts.
        var daVerificare = ControlliLetturaIa.ControllaTestata(d, DateTime.Today)
            .Select(s => s.Messaggio).ToList();
        foreach (var dubbio in d.DubbiTestata ?? new List<string>())
            daVerificare.Add(string.Format(Labels.IaUncertain, ControlliLetturaIa.NomeCampo(dubbio)));
        if (daVerificare.Any()) messaggio.Add(string.Format(Labels.IaSummaryHeader, string.Join("; ", daVerificare.Distinct())));
        if ((d.Avvisi ?? new List<string>()).Any()) messaggio.Add(string.Format(Labels.IaSummaryNotices, string.Join(" ", d.Avvisi)));

        if (senzaArticolo > 0) messaggio.Add(string.Format(Labels.IaSummaryUnmatched, senzaArticolo));
        if (_s.PrezziDaListino) messaggio.Add(Labels.IaSummaryListPrices);
        if (_s.NessunaBolla) messaggio.Add(Labels.IaDeferredNoneFound);
        if (_s.Bolle.Any()) messaggio.Add(string.Format(Labels.IaSummaryLinked, string.Join(", ", _s.Bolle.Select(s => s.DocumentCode))));
        if (nonCaricate > 0) messaggio.Add(string.Format(Labels.IaSummaryNotLoaded, nonCaricate));
        if (righeRettifica > 0) messaggio.Add(string.Format(Labels.IaSummaryRectification, rettifica.ToString("0.00")));

        // The estimate uses the balance left after this reading.
        var documenti = DocumentiRestanti(_d.Servizio, _risposta.Saldo);

        if (_lettaDa != null) messaggio.Add(string.Format(Labels.IaSummaryReadFromOther, nomeScheda(_lettaDa.Value)));

        var livello = SceltaLivelloIa.Nome(_risposta.Modello);
        if (livello != "") messaggio.Add(livello);

        // The cost line always appears here, and _costoDetto stops any later message from
        // repeating it.
        messaggio.Add(rigaCosto(documenti));
        _costoDetto = true;

        // The low-credit note is added when the balance is zero or less, or when fewer than 10
        // documents are estimated to remain (9, for example).
        if (_risposta.Saldo <= 0 || (documenti.HasValue && documenti.Value < MaxFile))
            messaggio.Add(Labels.IaSummaryLowCredit);

        // A warning when anything is left to check, otherwise plain information.
        new PopUp(daVerificareNelleRighe > 0 || daVerificare.Any() || senzaArticolo > 0 ? TypePopUp.Warning : TypePopUp.Info,
                string.Join(Environment.NewLine, messaggio), _d.Finestra)
            .ShowEx();
    }

    /// <summary>
    /// Documenti ancora leggibili con il saldo, stimati sul costo medio delle letture riuscite
    /// degli ultimi 180 giorni. Rimane un valore stimato, perché misure e qualità possono
    /// cambiare il costo da una lettura all'altra.
    /// </summary>
    public static int? DocumentiRestanti(Client.Services.Service servizio, double saldo)
    {
        // No estimate without a positive balance, and none without a past paid success.
        if (saldo <= 0) return null;

        string errore;
        // Takes the first 20 successful readings with a positive cost, in the order the service
        // returns them.
        var costi = (servizio.GetLettureIa(DateTime.Today.AddDays(-180), null, null, out errore) ?? new Common.Service.ServiceModel.LettureIa.LetturaIaModel[] { })
            .Where(w => w.Success && w.CostEur > 0).Take(LettureStima).Select(s => s.CostEur).ToList();
        if (costi.Count == 0) return null;

        // A balance of 3.00 with an average cost of 0.25 gives 12, while with 0.26 it gives 11.53,
        // floored to 11.
        return (int)Math.Floor(saldo / (double)costi.Average());
    }

    /// <summary>Durata, costo, saldo e stima dei documenti restanti – sempre la stessa frase.</summary>
    private string rigaCosto(int? documenti)
    {
        var stima = documenti.HasValue ? string.Format(Labels.IaSummaryEstimate, documenti.Value) : "";
        return string.Format(Labels.IaSummaryCost, _risposta.SecondiTotali.ToString("0"), _risposta.CostoEuro.ToString("0.000"), _risposta.Saldo.ToString("0.00"), stima);
    }

    /// <summary>Ricorda il costo anche a chi non va avanti nei passaggi successivi: senza, l'operatore non saprebbe quanto gli costa.</summary>
    private string conCosto(string msg)
    {
        // Returns the message unchanged, null becoming empty, when the cost was already shown,
        // there is no response or the reading failed. Otherwise it marks the cost as shown and
        // appends the cost line.
        if (_costoDetto || _risposta == null || !_risposta.Esito) return msg ?? "";
        _costoDetto = true;
        int? documenti = null;
        // A failure in the estimate is logged and only removes the estimate, not the cost line.
        try { documenti = DocumentiRestanti(_d.Servizio, _risposta.Saldo); } catch (Exception ex) { Common.Helper.Logger.Error(ex); }
        var r = rigaCosto(documenti);
        return string.IsNullOrEmpty(msg) ? r : msg + Environment.NewLine + r;
    }

    /// <summary>
    /// Warning for readings that stop after payment, carrying the cost when it has not been shown
    /// yet.
    /// </summary>
    private void fermata(string msg) { avviso(conCosto(msg)); }

    /// <summary>Messaggio puramente informativo: si aggiunge il costo solo se non è già stato comunicato.</summary>
    private void costoSeNonDetto() { var m = conCosto(null); if (m != "") new PopUp(TypePopUp.Info, m, _d.Finestra).ShowEx(); }

    /// <summary>
    /// Plain warning without the cost, used before payment or when the cost is added elsewhere.
    /// </summary>
    private void avviso(string msg) { new PopUp(TypePopUp.Warning, msg, _d.Finestra).ShowEx(); }

    private bool chiedi(string msg)
    {
        var to = new PopUp(TypePopUp.YesNo, msg, _d.Finestra);
        to.ShowEx();
        // A closed dialog with no result counts as No.
        return to.DialogResult.GetValueOrDefault();
    }
    #endregion

    #region Supporto

    private static string normalizzaPiva(string piva)
    {
        // Whitespace is removed and the text upper-cased. A two-letter prefix is dropped only when
        // digits follow it: "it 0123 4567" becomes 01234567, while AB12C stays as it is.
        var n = Regex.Replace(piva ?? "", @"\s", "").ToUpperInvariant();
        if (n.Length > 2 && char.IsLetter(n[0]) && char.IsLetter(n[1]) && n.Skip(2).All(char.IsDigit)) n = n.Substring(2);
        return n;
    }

    private static string normalizzaNumero(string numero)
    {
        // Non-alphanumerics are removed, the text upper-cased and leading zeros trimmed: 0012/b
        // becomes 12B, and 000 becomes an empty string.
        return Regex.Replace(numero ?? "", "[^A-Za-z0-9]", "").ToUpperInvariant().TrimStart('0');
    }

    #endregion

    /// <summary>Stato accumulato passando tra i caricamenti in background della lettura.</summary>
    private sealed class Stato
    {
        public DocumentoLettoIa Documento;
        public SupplierModel Fornitore;
        public bool FornitoreCreato;
        public long Magazzino;
        /// <summary>
        /// One entry per read line, in the same order as Documento.Righe, and extended by
        /// rigaDaLettura.
        /// </summary>
        public List<ControlliLetturaIa.EsitoRiga> Esiti;
        /// <summary>
        /// Slips linked by agganciaBolle. When it is non-empty, goods lines are skipped and a rate
        /// rectification may be added.
        /// </summary>
        public readonly List<DocumentsModel> Bolle = new List<DocumentsModel>();
        /// <summary>
        /// Matched reference per read line, filled by abbinaDoWork and the operator's choices, and
        /// read by rigaDaLettura.
        /// </summary>
        public readonly Dictionary<RigaLettaIa, ViewItemReferenceModel> Abbinate = new Dictionary<RigaLettaIa, ViewItemReferenceModel>();
        /// <summary>
        /// Items found only by barcode, waiting for the operator to accept creating the supplier
        /// reference.
        /// </summary>
        public readonly Dictionary<RigaLettaIa, ViewItemModel> SenzaCodice = new Dictionary<RigaLettaIa, ViewItemModel>();
        /// <summary>
        /// True when a deferred invoice recalled slips but none of them was found.
        /// </summary>
        public bool NessunaBolla;
        /// <summary>
        /// Set when at least one price was taken from the matched item's price list.
        /// </summary>
        public bool PrezziDaListino;
    }
}
