/*
 * Runs a page for chatting with an AI assistant. The user types a question and picks a level, and
 * the question goes to the server on a worker thread together with a trimmed copy of the recent
 * turns; the answer comes back to the UI thread through the Dispatcher. Each answer is drawn as a
 * card with text, LiveCharts charts and buttons that open proposed orders or promotions, or save
 * Excel and PDF files built from server tables and snapshots of the drawn charts. The same area
 * can switch to a grid of the last 90 days of questions, and chosen rows can be rebuilt into the
 * current conversation. _conversazione holds the turns that get resent, and _inAttesa blocks a
 * second question, a reset or a resume while one is pending.
 */
using Client.Modules._LettureIa;
using Client.Services;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Service.ServiceHelper;
using Common.Service.ServiceModel.Documents;
using Common.Service.ServiceModel.LettureIa;
using Microsoft.Win32;
using CynerenLabels._Labels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using CR_ClientManagerService;
using LiveCharts;
using LiveCharts.Wpf;

namespace Client.Modules._AssistenteIa
{
    /// <summary>
    /// Interaction logic for AssistenteIa.xaml
    /// </summary>
    public partial class AssistenteIa : PageAncestralFullGrid
    {
        // Contratto
        // ---------

        /// <summary>Lunghezza massima della domanda</summary>
        private const int MaxDomanda = 2000;

        /// <summary>Numero massimo di turni che si rispediscono per ogni domanda al Server</summary>
        private const int MaxTurni = 10;
        /// <summary>Caratteri massimi che si rispediscono del thread visibile</summary>
        private const int MaxStorico = 30000;
        /// <summary>Caratteri massimi di ciascuna risposta compresa nel thread rispedito</summary>
        private const int MaxRispostaStorico = 7900;
        /// <summary>Giorni dello storico</summary>
        private const int GiorniStorico = 90;

        /// <summary>Strumento che apre un ordine di acquisto ai fornitori proposti</summary>
        private const string StrumentoOrdine = "proposta_ordine";
        /// <summary>Strumento che apre una promozione vendita preparata</summary>
        private const string StrumentoPromozione = "proposta_promozione";

        // Finestra
        // --------

        /// <summary>Saldo e limite del credito</summary>
        private TextBlock _txtCredito;
        /// <summary>Totali dello storico</summary>
        private TextBlock _txtTotali;
        /// <summary>Suggerimento</summary>
        private TextBlock _txtSuggerimento;
        /// <summary>Domanda da scrivere</summary>
        private TextBox _txtDomanda;
        /// <summary>Scroll-view che contiene lo scambio corrente</summary>
        private ScrollViewer _scrollConversazione;
        /// <summary>Pannello interno dove si accodano le domande e le risposte</summary>
        private StackPanel _blocchi;
        /// <summary>Riga "pensa" mostrata nella sessione corrente</summary>
        private TextBlock _attesa;
        /// <summary>Riga che contiene la domanda da scrivere e il tasto Invia</summary>
        private DockPanel _rigaDomanda;
        /// <summary>Pannello dello storico</summary>
        private DockPanel _pannelloStorico;

        /// <summary>Tasto "Chiedi"</summary>
        private Button _btnChiedi;
        /// <summary>Tasto "Storico"</summary>
        private Button _btnStorico;
        /// <summary>Tasto "Di nuovo la chat"</summary>
        private Button _btnConversazione;

        /// <summary>Domande precedenti</summary>
        private DataGridCustom _dtgDomande;
        /// <summary>Testo completo della scelta</summary>
        private TextBox _txtDettaglio;

        /// <summary>Cultura italiana con cui si scrivono i numeri dei grafici</summary>
        private static readonly System.Globalization.CultureInfo _it = System.Globalization.CultureInfo.GetCultureInfo("it-IT");

        /// <summary>Vero mentre si attende, per non inviarne un'altra</summary>
        private bool _inAttesa;
        /// <summary>Turni della sessione corrente, quelli da rimandare al Server</summary>
        private readonly List<TurnoAssistenteIa> _conversazione = new List<TurnoAssistenteIa>();

        /// <summary>Servizio client</summary>
        private Services.Service _service;
        /// <summary>Client manager service</summary>
        private ClientManagerService _client;

        /// <summary>
        /// Costruttore
        /// </summary>
        public AssistenteIa(string namePage, ClientManagerService client) : base(Labels.IaAssistant, Labels.Info_Img, namePage)
        {
            InitializeComponent();
            // The service wraps the client passed in, and both are kept because the proposal
            // windows opened later receive them as arguments.
            _client = client;
            _service = new Services.Service(_client);
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            // nuovaConversazione writes into _blocchi and _txtDomanda, which createFullGrid sets,
            // and shows the welcome card.
            nuovaConversazione();
            // Passing null makes aggiornaCredito ask the server for the balance instead of reading
            // it from an answer.
            aggiornaCredito(null);
        }

        protected override void createButton(WrapPanel wrapPanel)
        {
            // New conversation first switches back to the chat view without resuming any history
            // rows, then clears the thread; while a question is pending nuovaConversazione returns
            // at once, so only the view changes.
            CiD.AddButton(wrapPanel, Labels.IaAssistantNewConversation, Labels.Clear_Img, ButtonDictionary.GenericFormSave, ImageDictionary.Medium, LabelDictionary.Medium).Click +=
                delegate { mostraConversazione(false); nuovaConversazione(); };
            // The history and conversation buttons swap visibility, so each view shows only the
            // button that leads to the other one.
            this._btnStorico = CiD.AddButton(wrapPanel, Labels.IaAssistantHistory, Labels.ListText_Img, ButtonDictionary.GenericFormSave, ImageDictionary.Medium, LabelDictionary.Medium);
            this._btnStorico.Click += delegate { mostraStorico(); };
            this._btnConversazione = CiD.AddButton(wrapPanel, Labels.IaAssistantConversation, Labels.Info_Img, ButtonDictionary.GenericFormSave, ImageDictionary.Medium, LabelDictionary.Medium);
            this._btnConversazione.Click += delegate { mostraConversazione(true); };
            // Starts hidden because the page opens on the chat.
            this._btnConversazione.Visibility = Visibility.Collapsed;
        }

        protected override void createFullGrid(DockPanel dockPanel)
        {
            try
            {
                // Il credito resta visibile sempre, anche nello storico
                this._txtCredito = CiD.AddTextBlock(dockPanel, "", TextBlockDictionary.Bold);
                DockPanel.SetDock(this._txtCredito, Dock.Top);
                this._txtTotali = CiD.AddTextBlock(dockPanel, "", TextBlockDictionary.Bold);
                DockPanel.SetDock(this._txtTotali, Dock.Top);
                // The totals belong to the history view: mostraStorico shows them and
                // mostraConversazione hides them again.
                this._txtTotali.Visibility = Visibility.Collapsed;
                this._txtSuggerimento = CiD.AddTextBlock(dockPanel, Labels.IaAssistantHint, TextBlockDictionary.Bold);
                // Docked at the bottom before the question row, so in the bottom stack the hint
                // sits lowest and the question row just above it.
                DockPanel.SetDock(this._txtSuggerimento, Dock.Bottom);

                // Ordine in basso: prima la riga della domanda (pinnata), sopra la conversazione
                this._rigaDomanda = CiD.AddDockPanel(dockPanel, DockPanelDictionary.GenericFormSave, false);
                DockPanel.SetDock(this._rigaDomanda, Dock.Bottom);
                this._btnChiedi = CiD.AddButton(this._rigaDomanda, Labels.IaAssistantAsk, Labels.Send_Img, ButtonDictionary.GenericFormSave, ImageDictionary.Medium, LabelDictionary.Medium);
                DockPanel.SetDock(this._btnChiedi, Dock.Right);
                // The button and the Enter key both go through chiedi, whose own checks stop empty
                // or repeated sends.
                this._btnChiedi.Click += delegate { chiedi(); };

                // Invio spedisce, Maiusc+Invio va a capo
                this._txtDomanda = CiD.AddTextBox(null, "", TextBoxDictionary.Bold);
                this._txtDomanda.ToolTip = null;
                // PreviewKeyDown tunnels before the text box handles Enter itself, so
                // domandaKeyDown can take the key first.
                this._txtDomanda.PreviewKeyDown += domandaKeyDown;
                CiD.AddChild(this._txtDomanda, this._rigaDomanda, false, 0);

                // Conversazione e storico nella stessa area, uno alla volta
                Grid area = CiD.AddGrid(dockPanel, GridDictionary.FullGrid);
                // Chat and history share one Grid cell, and only visibility decides which is seen,
                // so switching views keeps the contents of both.
                this._scrollConversazione = CiD.AddScrollView(area, ScrollViewDictionary.AlwaysBoth);
                this._blocchi = CiD.AddStackPanel(this._scrollConversazione, StackPanelDictionary.Conversation);
                this._pannelloStorico = CiD.AddDockPanel(area, DockPanelDictionary.GenericFormSave, false);
                // The history panel starts collapsed and is filled by caricaStorico each time it
                // is shown.
                this._pannelloStorico.Visibility = Visibility.Collapsed;
                DockPanel.SetDock(CiD.AddTextBlock(this._pannelloStorico, Labels.IaAssistantHistoryHint, TextBlockDictionary.Bold), Dock.Top);
                this._txtDettaglio = CiD.AddTextBox(null, "", TextBoxDictionary.Plain);
                this._txtDettaglio.ToolTip = null;
                // The detail box is docked at the bottom before the grid is added, so the grid
                // takes the space above it.
                DockPanel.SetDock(this._txtDettaglio, Dock.Bottom);
                CiD.AddChild(this._txtDettaglio, this._pannelloStorico, false, 0);
                this._dtgDomande = CiD.AddDataGrid(this._pannelloStorico, DataGridDictionary.ViewSaleDocumentInvoice);
                this._dtgDomande.IsReadOnly = true;
                // Extended selection lets several past questions be picked; mostraDettaglio shows
                // them all and riprendi turns them into a thread.
                this._dtgDomande.SelectionMode = DataGridSelectionMode.Extended;
                this._dtgDomande.SelectionChanged += delegate { mostraDettaglio(); };

                // The first argument is the bound property name, and widths are star factors
                // shared in proportion: 1.35 against 0.7 gives the date almost twice the width of
                // the user.
                colonna("QuestionDate", Labels.Date, 1.35, "dd/MM/yyyy HH:mm");
                colonna("UserName", Labels.User, 0.7);
                // The true flag makes question and answer use SuUnaRiga, so multi-line text shows
                // on one row; the full text is in the detail box.
                colonna("Question", Labels.IaColQuestion, 2.4, "", true);
                colonna("Answer", Labels.IaColAnswer, 3.2, "", true);
                colonna("Sources", Labels.IaColSources, 1.8);
                // Success shows as a check box, so failed questions stand out among the rows.
                this._dtgDomande.Columns.Add(new DataGridCheckBoxColumnCustom("Success", Labels.IaColAnswered, new DataGridLength(1.1, DataGridLengthUnitType.Star), true, false, this._dtgDomande));
                colonna("Message", Labels.IaColMessage, 1.4, "", true);
                // Seconds show one decimal, cost three and balance two; the cost and balance
                // formats match how rispostaArrivata prints them.
                colonna("TotalSeconds", Labels.IaColSeconds, 0.75, "0.0");
                colonna("CostEur", Labels.IaColCost, 1.2, "0.000");
                colonna("BalanceAfter", Labels.IaColBalance, 1.05, "0.00");
            }
            catch (Exception ex)
            {
                // A failure is only logged, and any field that a later step would have set stays
                // null.
                Logger.Error(ex, 1000);
            }
        }

        #region Conversazione

        /// <summary>
        /// Annulla il thread in memoria e ripropone il benvenuto
        /// </summary>
        private void nuovaConversazione()
        {
            // A reset while a question is pending is ignored, because rispostaArrivata will still
            // add to _blocchi and _conversazione when the answer comes.
            if (this._inAttesa) return;
            // With the list empty, the next question goes out with no history.
            this._conversazione.Clear();
            this._blocchi.Children.Clear();
            // The thinking line was removed together with the children, so the reference is
            // dropped too and togliAttesa won't look for a control that is gone.
            this._attesa = null;
            // The welcome is a plain card: it is not added to _conversazione and is never resent.
            testo(messaggio(false, Labels.IaAssistantName), Labels.IaAssistantWelcome);
            this._txtDomanda.Text = "";
            this._txtDomanda.Focus();
        }

        /// <summary>
        /// Con Invio si spedisce la domanda, con Maiusc+Invio si va a capo
        /// </summary>
        private void domandaKeyDown(object sender, KeyEventArgs e)
        {
            // Any other key keeps its normal behaviour.
            if (e.Key != Key.Return && e.Key != Key.Enter) return;
            // Enter is always consumed so the text box never inserts its own line break;
            // Shift+Enter is handled by hand below.
            e.Handled = true;
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                // Rewriting Text moves the caret, so the position is saved and put back after the
                // inserted break: with the caret at 5, it ends at 7 after the two-character
                // newline.
                int posizione = this._txtDomanda.CaretIndex;
                this._txtDomanda.Text = this._txtDomanda.Text.Insert(posizione, Environment.NewLine);
                this._txtDomanda.CaretIndex = posizione + Environment.NewLine.Length;
                return;
            }
            chiedi();
        }

        /// <summary>
        /// Spedisce la domanda allo storico corrente
        /// </summary>
        private void chiedi()
        {
            try
            {
                // Returns while an answer is pending; the button is disabled then, but Enter still
                // reaches here.
                if (this._inAttesa) return;
                string domanda = (this._txtDomanda.Text ?? "").Trim();
                // Blank or spaces-only text does nothing, and the box is not cleared.
                if (domanda == "") return;

                // Il Server non accetta domande troppo lunghe
                if (domanda.Length > MaxDomanda)
                {
                    // The length is checked after trimming, and the text stays in the box so the
                    // user can shorten it.
                    PopUp p = new PopUp(TypePopUp.ERROR, string.Format(Labels.IaAssistantQuestionTooLong, MaxDomanda), this);
                    p.ShowEx();
                    return;
                }

                // Si sceglie il livello dell'assistente: annullando non si chiede nulla
                string livello = SceltaLivelloIa.Scegli(this, Labels.IaLevelChooseQuestion);
                // A null level means the choice was cancelled; nothing has changed yet, so no
                // state needs restoring.
                if (livello == null) return;

                // From here the page is waiting, and either the finally in rispostaArrivata or the
                // catch below must reset _inAttesa and re-enable the button.
                this._inAttesa = true;
                this._btnChiedi.IsEnabled = false;
                this._txtDomanda.Text = "";
                // The question card is drawn before sending and stamped with the local time.
                testo(messaggio(true, $"{Labels.IaAssistantYou} · {DateTime.Now:HH:mm}"), domanda);
                // Shows a single thinking line, replacing any earlier one.
                mostraAttesa(Labels.IaAssistantThinking);

                // History is taken now, before this question enters _conversazione. The new
                // question travels in Domanda and joins the thread only after a successful answer,
                // and each request gets a fresh IdOperazione.
                ChiediAssistenteIaRequest richiesta = new ChiediAssistenteIaRequest
                {
                    IdOperazione = Guid.NewGuid(),
                    Domanda = domanda,
                    Livello = livello,
                    Storico = storicoDaMandare()
                };
                // The server call runs on a worker thread, and the continuation is also off the UI
                // thread, so it only picks the result and hands it to rispostaArrivata through
                // Dispatcher.BeginInvoke. A faulted call is logged and passed on as null, which
                // rispostaArrivata shows as a failure.
                Task.Run(() => this._service.ChiediAssistenteIa(richiesta)).ContinueWith(t =>
                {
                    ChiediAssistenteIaResponse r = t.IsFaulted ? null : t.Result;
                    if (t.IsFaulted) Logger.Error(t.Exception, 1000);
                    Dispatcher.BeginInvoke(new Action(() => rispostaArrivata(domanda, r)));
                });
            }
            catch (Exception ex)
            {
                // Only failures before the task starts land here, so the waiting state is undone
                // at once.
                Logger.Error(ex, 1000);
                this._inAttesa = false;
                this._btnChiedi.IsEnabled = true;
            }
        }

        /// <summary>
        /// Mostra la risposta e la aggiunge al thread
        /// </summary>
        private void rispostaArrivata(string domanda, ChiediAssistenteIaResponse r)
        {
            try
            {
                // The thinking line goes away whatever the outcome.
                togliAttesa();
                StackPanel scheda = messaggio(false, $"{Labels.IaAssistantName} · {DateTime.Now:HH:mm}");

                // Le fonti e i dati letti vanno anche nelle note del resoconto
                List<string> fontiEDati = new List<string>();
                // Only a successful answer gets content, buttons and a place in the thread; a null
                // response from a faulted call is treated like a failed one.
                if (r != null && r.Esito)
                {
                    // Sources and data read are each joined with semicolons on one line, and the
                    // joined text also goes to contenutoRisposta as the notes for exported files.
                    if (r.Fonti != null && r.Fonti.Length > 0) fontiEDati.Add(string.Format(Labels.IaAssistantSources, string.Join("; ", r.Fonti)));
                    if (r.Analisi != null && r.Analisi.Length > 0) fontiEDati.Add(string.Format(Labels.IaAssistantData, string.Join("; ", r.Analisi)));
                    // The notes are joined into a string at this point, so the model and cost line
                    // added next shows on screen but is not part of the exported notes.
                    contenutoRisposta(scheda, domanda, r, string.Join(Environment.NewLine, fontiEDati));
                    string nomeModello = SceltaLivelloIa.Nome(r.Modello);
                    // Modello, costo di questa domanda e saldo subito sotto le fonti
                    fontiEDati.Add((nomeModello == "" ? "" : nomeModello + " · ") + string.Format(Labels.IaSummaryCost, r.SecondiTotali.ToString("0"), r.CostoEuro.ToString("0.000"), r.Saldo.ToString("0.00"), "").Trim());

                    // Nello storico resta quel che l'utente ha letto: niente grafici né analisi, che verrebbero rispediti a ogni domanda successiva
                    string risposta = r.Risposta.Trim();
                    // Long answers are cut: an answer of 10000 characters keeps its first 7900
                    // plus an ellipsis, so the turn counts 7903 characters in storicoDaMandare.
                    if (risposta.Length > MaxRispostaStorico) risposta = risposta.Substring(0, MaxRispostaStorico) + "...";
                    this._conversazione.Add(new TurnoAssistenteIa { Domanda = domanda, Risposta = risposta });
                    // The balance shown comes straight from the answer, with no extra server call.
                    aggiornaCredito(r);
                }
                else
                {
                    // With a null response there is no Motivo, so the generic failure label is
                    // used.
                    testo(scheda, string.Format(Labels.IaAssistantNoAnswer, r?.Motivo ?? Labels.OperationFailed));
                    // Anche su una risposta mancata resta sotto gli occhi il costo di quel che è stato elaborato
                    if (r != null && r.CostoEuro > 0)
                    {
                        // Failed turns are never added to _conversazione, so they are never
                        // resent; only their cost and the new balance are shown.
                        fontiEDati.Add(string.Format(Labels.IaSummaryCost, r.SecondiTotali.ToString("0"), r.CostoEuro.ToString("0.000"), r.Saldo.ToString("0.00"), "").Trim());
                        aggiornaCredito(r);
                    }
                }

                // The notes line comes last, below text, charts and buttons, and only when there
                // is something to show.
                if (fontiEDati.Count > 0) CiD.AddTextBlock(scheda, string.Join(Environment.NewLine, fontiEDati), TextBlockDictionary.Plain);

                scorriInFondo();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
            finally
            {
                // Always runs, so an error while drawing cannot leave the page stuck waiting.
                this._inAttesa = false;
                this._btnChiedi.IsEnabled = true;
                this._txtDomanda.Focus();
            }
        }

        /// <summary>
        /// Testo, grafici e pulsanti della risposta, così come nello storico
        /// </summary>
        private void contenutoRisposta(StackPanel scheda, string domanda, ChiediAssistenteIaResponse r, string fontiEDati)
        {
            // Used both for live answers and for answers rebuilt by riprendi, so the two look the
            // same.
            RispostaMostrata m = new RispostaMostrata { Domanda = domanda, Risposta = r };
            testo(scheda, r.Risposta.Trim());
            // Each chart block that drew without error is kept in m, for the PDF snapshots that
            // salva takes later.
            foreach (GraficoIa g in r.Grafici ?? new GraficoIa[0])
            {
                FrameworkElement f = grafico(scheda, g);
                if (f != null) m.Grafici.Add(f);
            }
            pulsanti(scheda, m, fontiEDati);
        }

        /// <summary>
        /// Scambi da rimandare con la nuova domanda, i più recenti dentro i due tetti
        /// </summary>
        private TurnoAssistenteIa[] storicoDaMandare()
        {
            // Walks back from the newest turn, stopping after MaxTurni turns or at the first turn
            // that would push the total past MaxStorico characters.
            List<TurnoAssistenteIa> tenuti = new List<TurnoAssistenteIa>();
            int byteTenuti = 0;
            for (int i = this._conversazione.Count - 1; i >= 0 && tenuti.Count < MaxTurni; i--)
            {
                TurnoAssistenteIa turno = this._conversazione[i];
                // Stops rather than skips: with turns of 12000, 10000 and 9000 characters, newest
                // last, 9000 and 10000 are kept (19000). Adding 12000 would reach 31000, so the
                // loop ends and no older, shorter turn is tried.
                if (byteTenuti + turno.Domanda.Length + turno.Risposta.Length > MaxStorico) break;
                byteTenuti += turno.Domanda.Length + turno.Risposta.Length;
                // Inserting at the front restores chronological order, oldest first.
                tenuti.Insert(0, turno);
            }
            return tenuti.ToArray();
        }

        #region Pezzi della conversazione

        private StackPanel messaggio(bool domanda, string chi)
        {
            // Adds a new card at the end of _blocchi, styled as a question or an answer, with the
            // sender line as title; callers add content to the returned panel.
            StackPanel b = CiD.AddStackPanel(CiD.AddBorder(this._blocchi, domanda ? BorderDictionary.GenericAssistantQuestion : BorderDictionary.GenericAssistantAnswer), StackPanelDictionary.Vertical);
            CiD.AddTextBlock(b, chi, TextBlockDictionary.Title);
            return b;
        }

        private void testo(StackPanel contenuto, string t)
        {
            // Each piece of text gets its own box, added below the card's title and any earlier
            // content.
            TextBox c = CiD.AddTextBox(null, "", TextBoxDictionary.Large);
            c.ToolTip = null;
            c.Text = t;
            CiD.AddChild(c, contenuto, false, 0);
        }

        private void mostraAttesa(string t)
        {
            // Any previous thinking line is removed first, so at most one is shown.
            togliAttesa();
            this._attesa = CiD.AddTextBlock(this._blocchi, t, TextBlockDictionary.Plain);
            scorriInFondo();
        }
        /// <summary>
        /// Does nothing when no thinking line is shown; the field is cleared either way.
        /// </summary>
        private void togliAttesa() { if (this._attesa != null) this._blocchi.Children.Remove(this._attesa); this._attesa = null; }
        /// <summary>
        /// UpdateLayout runs first so the scroll extent includes cards just added; otherwise
        /// ScrollToEnd could stop above them.
        /// </summary>
        private void scorriInFondo() { this._scrollConversazione.UpdateLayout(); this._scrollConversazione.ScrollToEnd(); }

        /// <summary>
        /// Aggiorna il credito in alto. Senza una risposta nuova va al Server, che potrebbe non rispondere
        /// </summary>
        private void aggiornaCredito(ChiediAssistenteIaResponse r)
        {
            if (r != null)
            {
                // With an answer at hand, its balance and negative limit are shown directly.
                this._txtCredito.Text = string.Format(Labels.IaAssistantCredit, r.Saldo.ToString("0.00"), r.LimiteNegativo.ToString("0"));
                return;
            }
            // Without an answer, the balance is read on a worker thread and written back on the UI
            // thread; a faulted call or a non-empty Problema shows the not-read message instead.
            Task.Run(() => this._service.SaldoIa()).ContinueWith(t =>
            {
                SaldoIaResponse s = t.IsFaulted ? null : t.Result;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this._txtCredito.Text = s == null || !string.IsNullOrWhiteSpace(s.Problema)
                        ? string.Format(Labels.IaCreditNotRead, s?.Problema ?? Labels.OperationFailed)
                        : string.Format(Labels.IaAssistantCredit, s.Saldo.ToString("0.00"), s.LimiteNegativo.ToString("0"));
                }));
            });
        }
        #endregion

        #region Grafici

        /// <summary>
        /// Disegna un grafico fatto aggregando i risultati delle tabelle
        /// </summary>
        private FrameworkElement grafico(StackPanel scheda, GraficoIa g)
        {
            try
            {
                // This block is returned for PDF capture and holds the title, the chart and, for
                // lines and bars, the legend.
                StackPanel blocco = CiD.AddStackPanel(scheda, StackPanelDictionary.Vertical);
                CiD.AddTextBlock(blocco, g.Titolo ?? "", TextBlockDictionary.ChartTitle);
                // Seven palette brushes come from resources GraficoSerie1 to GraficoSerie7; series
                // and slices cycle through them with i % 7, so the eighth reuses the first colour.
                Brush[] colori = Enumerable.Range(1, 7).Select(i => CiD.GetResource<Brush>("GraficoSerie" + i)).ToArray();
                string[] etichette = g.Etichette ?? new string[0];
                // Series with no values are dropped, so the indexes below count only drawable
                // series.
                SerieGraficoIa[] serie = (g.Serie ?? new SerieGraficoIa[0]).Where(w => w.Valori != null).ToArray();
                Grid riserva = CiD.AddGrid(blocco, GridDictionary.NoFormat);

                // Type "torta" draws a pie and "linee" draws lines; any other value, null
                // included, draws columns.
                if (g.Tipo == "torta")
                {
                    // La torta non distingue quante serie ci sono: mostra la prima e basta
                    SerieGraficoIa s = serie.FirstOrDefault();
                    if (s == null) return null;
                    // Percentages use only positive values: for values 50, 30 and 20 the total is
                    // 100, giving slices of 50%, 30% and 20%. With no positive value the total is
                    // 0 and every percentage is 0.
                    double tot = s.Valori.Where(w => w > 0).Sum();

                    // Torta a sinistra e chiave accanto, sulla stessa riga
                    DockPanel area = CiD.AddDockPanel(riserva, DockPanelDictionary.GenericFormSave, false);
                    Grid grigliaTorta = CiD.AddGrid(area, GridDictionary.Pie);
                    DockPanel.SetDock(grigliaTorta, Dock.Left);
                    StackPanel chiave = CiD.AddStackPanel(area, StackPanelDictionary.Legend);
                    SeriesCollection fette = new SeriesCollection();
                    // Slices stop at the shorter of labels and values, so extra values or extra
                    // labels are ignored.
                    for (int i = 0; i < etichette.Length && i < s.Valori.Length; i++)
                    {
                        // L'ultima può raccogliere il resto della distribuzione
                        Brush colore = (i == etichette.Length - 1 && etichette[i] == "Altri") ? CiD.GetResource<Brush>("GraficoAltri") : colori[i % colori.Length];
                        double percentuale = tot > 0 ? s.Valori[i] / tot : 0;
                        // Slices under 6% get no label on the pie, but the legend still lists
                        // every slice with its value and percentage.
                        fette.Add(new PieSeries
                        {
                            Title = etichette[i], Values = new ChartValues<double> { s.Valori[i] }, Fill = colore,
                            DataLabels = percentuale >= 0.06, LabelPoint = p => p.Participation.ToString("0%", _it)
                        });
                        // A legend entry reads like "Nord   1.234,5   (12,5%)": the value with
                        // Italian grouping and up to two decimals, the percentage with up to one.
                        CiD.AddCharLegendItem(chiave, colore, etichette[i] + "   " + numero(s.Valori[i]) + "   (" + percentuale.ToString("0.#%", _it) + ")");
                    }
                    CiD.AddCharPie(grigliaTorta, fette);
                }
                else
                {
                    // A linee e a barre ogni serie è una curva o un gruppo di barre, con la legenda sotto
                    bool aLinee = g.Tipo == "linee";
                    // The largest absolute value picks the axis format: at 1000 or more, labels
                    // drop decimals, as in "12.345"; below that they keep up to two, as in "12,5".
                    // An empty chart gives 0.
                    double riferimento = serie.SelectMany(s => s.Valori).Select(Math.Abs).DefaultIfEmpty(0).Max();
                    SeriesCollection tavola = new SeriesCollection();
                    for (int i = 0; i < serie.Length; i++)
                    {
                        Brush colore = colori[i % colori.Length];
                        if (aLinee)
                            tavola.Add(new LineSeries { Title = serie[i].Nome, Values = new ChartValues<double>(serie[i].Valori), Stroke = colore, Fill = Brushes.Transparent, StrokeThickness = 2.5, LineSmoothness = 0.3, PointGeometrySize = etichette.Length > 30 ? 0 : 7 });
                        else
                            tavola.Add(new ColumnSeries { Title = serie[i].Nome, Values = new ChartValues<double>(serie[i].Valori), Fill = colore, MaxColumnWidth = 44, ColumnPadding = 3 });
                    }
                    CiD.AddCharCartesian(riserva, tavola, etichette, riferimento >= 1000 ? (Func<double, string>)(v => v.ToString("#,##0", _it)) : numero);
                    WrapPanel legenda = CiD.AddWrapPanel(blocco, WrapPanelDictionary.Buttons);
                    // The legend reuses the same i % 7 colours as the series above.
                    for (int i = 0; i < serie.Length; i++) CiD.AddCharLegendItem(legenda, colori[i % colori.Length], serie[i].Nome);
                }
                return blocco;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
                // A drawing error is logged and the answer goes on without this chart; returning
                // null keeps it out of the PDF list.
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Pulsanti della risposta: i documenti che l'assistente propone su questa risposta e l'esportazione di quel che mostra
        /// </summary>
        private void pulsanti(StackPanel scheda, RispostaMostrata m, string fontiEDati)
        {
            ChiediAssistenteIaResponse r = m.Risposta;
            FileIa[] documenti = r.File ?? new FileIa[0];
            AnalisiIaModel[] analisi = r.AnalisiFatte ?? new AnalisiIaModel[0];

            WrapPanel barra = CiD.AddWrapPanel(scheda, WrapPanelDictionary.Buttons);

            // I documenti da modificare, non la ripetizione delle analisi: si riconoscono dallo strumento
            AnalisiIaModel[] proposte = analisi.Where(w => w.Strumento == StrumentoOrdine || w.Strumento == StrumentoPromozione).ToArray();
            foreach (AnalisiIaModel p in proposte)
            {
                bool ordine = p.Strumento == StrumentoOrdine;
                string testo = ordine ? Labels.IaAssistantOpenOrder : Labels.IaAssistantOpenPromo;
                // Con più proposte dello stesso tipo il tasto dice qual è
                if (proposte.Count(c => c.Strumento == p.Strumento) > 1) testo += string.Format(" ({0})", p.Numero);
                ButtonCust b = CiD.AddButton(barra, testo, ordine ? Labels.LoadPReorder_Img : Labels.SellPromo_Img, ButtonDictionary.GenericFormSave, ImageDictionary.Medium, LabelDictionary.Medium);
                b.ToolTip = p.Titolo;
                // The click captures p and scheda, so the status lines appear under this answer.
                b.Click += delegate { apriProposta(p, scheda); };
            }

            // I documenti nel formato richiesto, senza fare un'analisi nuova
            foreach (FileIa f in documenti)
            {
                // Each file the server listed gets its own save button, and salva uses its name,
                // format and analyses.
                CiD.AddButton(barra, string.Format(Labels.IaAssistantSaveFile, f.Nome), Labels.Save_Img, ButtonDictionary.GenericFormSave, ImageDictionary.Medium, LabelDictionary.Medium).Click += delegate { salva(f, scheda, m, fontiEDati); };
            }

            // Un solo tasto per tutte le analisi fatte: l'utente non sa quante richieste ha fatto l'assistente
            string quando = DateTime.Now.ToString("yyyy-MM-dd HH.mm");
            // Excel is offered only when there are analyses or charts; salva then asks the server
            // for the analysis tables.
            if (analisi.Length > 0 || (r.Grafici?.Length ?? 0) > 0)
                CiD.AddButton(barra, Labels.IaAssistantExportExcel, Labels.Export_Img, ButtonDictionary.GenericFormSave, ImageDictionary.Medium, LabelDictionary.Medium).Click += delegate { salva(new FileIa { Nome = FileAssistenteIa.NomeFile(Labels.IaAssistant + " " + quando, "xlsx"), Formato = "xlsx", Analisi = analisi }, scheda, m, fontiEDati); };

            // Il PDF si fa anche di una risposta solo testo
            CiD.AddButton(barra, Labels.IaAssistantExportPdf, Labels.File_Img, ButtonDictionary.GenericFormSave, ImageDictionary.Medium, LabelDictionary.Medium).Click += delegate { salva(new FileIa { Nome = FileAssistenteIa.NomeFile(Labels.IaAssistant + " " + quando, "pdf"), Formato = "pdf", Analisi = analisi }, scheda, m, fontiEDati); };
        }

        /// <summary>
        /// Chiede dove salvare e ci scrive Excel o PDF con il risultato dell'analisi
        /// </summary>
        private void salva(FileIa f, StackPanel scheda, RispostaMostrata m, string fontiEDati)
        {
            try
            {
                // Filter and default extension come from the file's format, so "xlsx" gives
                // "*.xlsx"; cancelling the dialog adds no status line.
                SaveFileDialog d = new SaveFileDialog { FileName = f.Nome, Filter = "*." + f.Formato + "|*." + f.Formato, DefaultExt = f.Formato, AddExtension = true, OverwritePrompt = true };
                if (d.ShowDialog() != true) return;
                string percorso = d.FileName;
                // The status line is added to the answer card and updated once the file is written
                // or fails.
                TextBlock stato = CiD.AddTextBlock(scheda, string.Format(Labels.IaAssistantPreparingFile, Path.GetFileName(percorso)), TextBlockDictionary.Title);

                // Le tabelle delle analisi si chiedono al Server
                AnalisiIaModel[] analisi = f.Analisi ?? new AnalisiIaModel[0];
                GraficoIa[] grafici = m.Risposta.Grafici ?? new GraficoIa[0];

                // I grafici si fotografano come sono mostrati e finiscono nel PDF
                ReportIa rispostaAvuta = null;
                // Only the PDF gets a report with title, question, answer, notes and chart images,
                // built here on the UI thread because WPF controls are rendered on their own
                // thread.
                if (f.Formato == "pdf")
                {
                    string domanda = (m.Domanda ?? "").Trim();
                    // Per i file dell'assistente il titolo è la prima riga della domanda
                    string titolo = f.Testo == null && f.Nome.StartsWith(Labels.IaAssistant) ? domanda.Split('\n')[0] : Path.GetFileNameWithoutExtension(f.Nome);
                    // Titles over 90 characters keep the first 87 and end with "...", so they stay
                    // within 90.
                    if (titolo.Length > 90) titolo = titolo.Substring(0, 90 - 3).TrimEnd() + "...";
                    // Charts never laid out, or that failed to render, are skipped because
                    // immagine returns null for them.
                    rispostaAvuta = new ReportIa { Titolo = titolo, Domanda = domanda, Risposta = f.Testo ?? m.Risposta.Risposta, Note = fontiEDati, Grafici = m.Grafici.Select(immagine).Where(w => w != null).ToList() };
                }

                // On a worker thread, tables are fetched only when there are analyses and the file
                // is written only when tables came back. The returned error, null on success,
                // drives the status text, and a thrown exception reports its innermost message.
                Task.Run(() => { string errore = null; TabellaIa[] dati = analisi.Length == 0 ? new TabellaIa[0] : this._service.EsportaAnalisiIa(analisi, ref errore); if (dati != null) File.WriteAllBytes(percorso, FileAssistenteIa.Contenuto(f, dati, grafici, rispostaAvuta)); return errore; })
                    .ContinueWith(t => this.Dispatcher.BeginInvoke(new Action(() => { if (t.IsFaulted) Logger.Error(t.Exception, 1000); string errore = t.IsFaulted ? t.Exception.GetBaseException().Message : t.Result; stato.Text = errore == null ? string.Format(Labels.IaAssistantFileSaved, percorso) : string.Format(Labels.IaAssistantFileNotCreated, errore); })));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
        }

        /// <summary>
        /// Apre la scheda con l'ordine o la promozione preparati dal Server su proposta dell'assistente
        /// </summary>
        private void apriProposta(AnalisiIaModel a, StackPanel scheda)
        {
            // The status line goes under the answer right away; the server prepares the proposal
            // on a worker thread and the result is handled on the UI thread.
            TextBlock stato = CiD.AddTextBlock(scheda, Labels.IaAssistantPreparingProposal, TextBlockDictionary.Title);
            Task.Run(() => { string errore; PreparaPropostaIaResponse r = this._service.PreparaPropostaIa(a, out errore); return new KeyValuePair<PreparaPropostaIaResponse, string>(r, errore); })
                .ContinueWith(t => this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (t.IsFaulted) Logger.Error(t.Exception, 1000);
                        PreparaPropostaIaResponse r = t.IsFaulted ? null : t.Result.Key;
                        if (r == null)
                        {
                            // A null response shows the error from the service, or the message of
                            // the exception when the call faulted.
                            stato.Text = string.Format(Labels.IaAssistantProposalNotPrepared, t.IsFaulted ? t.Exception.GetBaseException().Message : t.Result.Value);
                            return;
                        }

                        // The key ties window names to this proposal, so the same proposal maps to
                        // the same names.
                        string chiave = chiaveProposta(a);
                        // A promotion, when present, takes precedence over orders.
                        if (r.Promozione != null)
                        {
                            ShowWindows(typeof(Client.Modules._SellPromo.Wizard.Wizard_SellPromoSell), "Wizard_SellPromoSell0Ia" + chiave, _client, r.Promozione, Labels.AddSellPromoSell, CynerenLabels._Labels.Labels.SellPromo_Img.ToBitmap(), _service);
                            stato.Text = string.Format(Labels.IaAssistantProposalOpened, r.Promozione.Description);
                        }
                        else
                        {
                            // Un ordine per fornitore: se sono più d'uno si chiede quali aprire
                            OrderModel[] ordini = r.Ordini ?? new OrderModel[0];
                            if (ordini.Length == 0) { stato.Text = Labels.IaAssistantNothingToOrder; return; }
                            // A single order opens directly; with several, the user picks, and
                            // cancelling yields none, which leaves the status line empty.
                            OrderModel[] da = ordini.Length == 1 ? ordini : scegliOrdini(ordini);

                            // Una scheda per fornitore, col nome legato alla proposta
                            string[] nomi = da.Select(s => string.Format("{0}0Ia{1}_{2}_{3}", "Wizard_Order", s._suppId, Array.IndexOf(ordini, s), chiave)).ToArray();
                            // Con più ordini i codici si prendono dal Server prima di aprire le schede
                            if (da.Length > 1) codiciOrdini(da, nomi);
                            for (int i = 0; i < da.Length; i++)
                                ShowWindows(typeof(Client.Modules._Orders.Wizard.Wizard_Order), nomi[i], da[i], Labels.AddOrder, Labels.itemlists_img.ToBitmap(), _client, _service);
                            // Supplier names are joined with commas, and an order without a
                            // supplier gives an empty entry.
                            stato.Text = da.Length == 0 ? "" : string.Format(Labels.IaAssistantProposalOpened, string.Join(", ", da.Select(s => s.Supplier?.Society)));
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, 1000);
                    }
                })));
        }

        /// <summary>
        /// Assegna a ciascun ordine il codice preso dal Server, solo per le schede non ancora aperte
        /// </summary>
        private void codiciOrdini(OrderModel[] ordini, string[] nomi)
        {
            // The flag goes to the server as true only until the first code is assigned.
            bool primo = true;
            for (int i = 0; i < ordini.Length; i++)
                if (!GlobalProperty.Instance().OpenWindows.ContainsKey(nomi[i]))
                {
                    // Reached only for windows not yet open; orders whose window already exists
                    // keep their code and request no number.
                    GetDefaultNumerationDefaultResponse r = this._service.GetDefaultNumerationDefault(Common.Enum.NumerationType.Order, primo);
                    // A failed or empty reply leaves this order's code unchanged and keeps primo
                    // true for the next request.
                    if (r?.Result == true && r.NumerationsModel != null) { ordini[i].OrderCode = r.NumerationsModel.GetNumerationCode(); primo = false; }
                }
        }

        /// <summary>
        /// Si sceglie quali ordini aprire tra quelli proposti: un ordine per fornitore, quindi anche più ordini
        /// </summary>
        private OrderModel[] scegliOrdini(OrderModel[] ordini)
        {
            PopUp p = new PopUp(TypePopUp.NO_NO, Labels.IaAssistantChooseOrders, this);
            List<KeyValuePair<CheckBox, OrderModel>> voci = new List<KeyValuePair<CheckBox, OrderModel>>();
            foreach (OrderModel o in ordini)
            {
                // Each order becomes a check box, checked by default, showing the supplier, the
                // number of lines and the total without VAT.
                CheckBox c = CiD.AddCheckBox(p.ControlWrapPanel, string.Format(Labels.IaAssistantOrderSummary, o.Supplier?.Society, o.OrderLinesItem?.Length ?? 0, o.TotalNoVat.ToString("#,##0.00", _it)), LabelDictionary.Plain);
                c.IsChecked = true;
                voci.Add(new KeyValuePair<CheckBox, OrderModel>(c, o));
            }
            p.ShowEx();
            // Anything but confirming returns an empty array, so no window opens.
            if (p.DialogResult != true) return new OrderModel[0];
            return voci.Where(w => w.Key.IsChecked ?? false).Select(s => s.Value).ToArray();
        }

        /// <summary>
        /// Chiave breve della proposta, per riconoscere le schede già aperte
        /// </summary>
        private static string chiaveProposta(AnalisiIaModel a)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(a.Strumento + "|" + a.Parametri)).Take(4).Select(s => s.ToString("x2")));
        }

        /// <summary>
        /// Disegna l'elemento e ne raccoglie l'immagine per il PDF
        /// </summary>
        private static ImmagineIa immagine(FrameworkElement e)
        {
            try
            {
                // An element that is not laid out, or is collapsed, has no size and gives no
                // image.
                if (e.ActualWidth < 1 || e.ActualHeight < 1) return null;
                // Sfondo bianco e risoluzione alta: sul resoconto il grafico resta nitido su carta
                DrawingVisual visuale = new DrawingVisual();
                using (DrawingContext contesto = visuale.RenderOpen())
                {
                    // White goes under the element so transparent parts come out white in the
                    // JPEG, which has no transparency.
                    contesto.DrawRectangle(Brushes.White, null, new Rect(0, 0, e.ActualWidth, e.ActualHeight));
                    contesto.DrawRectangle(new VisualBrush(e), null, new Rect(0, 0, e.ActualWidth, e.ActualHeight));
                }
                // Twice the size at 192 DPI, double the 96 of WPF, so the image keeps its layout
                // size with four times the pixels: a 400×300 chart becomes 800×600.
                RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(e.ActualWidth * 2), (int)Math.Ceiling(e.ActualHeight * 2), 192, 192, PixelFormats.Pbgra32);
                bitmap.Render(visuale);
                JpegBitmapEncoder jpeg = new JpegBitmapEncoder { QualityLevel = 90 };
                jpeg.Frames.Add(BitmapFrame.Create(bitmap));
                // Width and height are stored as the doubled pixel size.
                using (MemoryStream m = new MemoryStream()) { jpeg.Save(m); return new ImmagineIa { Jpeg = m.ToArray(), Larghezza = bitmap.PixelWidth, Altezza = bitmap.PixelHeight }; }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
                return null;
            }
        }

        /// <summary>
        /// Numeri dei grafici, in italiano e senza decimali inutili
        /// </summary>
        private static string numero(double v) => v.ToString("#,##0.##", _it);
        #endregion

        #region Storico e costi

        private void mostraStorico()
        {
            // Hides the chat, the question row and the hint, shows the history, and reloads its
            // data every time the view opens.
            this._scrollConversazione.Visibility = Visibility.Collapsed;
            this._rigaDomanda.Visibility = Visibility.Collapsed;
            this._txtSuggerimento.Visibility = Visibility.Collapsed;
            this._btnStorico.Visibility = Visibility.Collapsed;
            this._pannelloStorico.Visibility = Visibility.Visible;
            this._txtTotali.Visibility = Visibility.Visible;
            this._btnConversazione.Visibility = Visibility.Visible;
            caricaStorico();
        }

        private void mostraDettaglio()
        {
            List<string> righe = new List<string>();
            // Selected rows are shown oldest first, whatever order they were selected in.
            foreach (DomandaAssistenteIaModel o in this._dtgDomande.SelectedItems.OfType<DomandaAssistenteIaModel>().OrderBy(o => o.QuestionDate))
            {
                string riga = $"{o.QuestionDate:dd/MM/yyyy HH:mm} · {o.UserName}{Environment.NewLine}{Labels.IaPdfQuestion}: {o.Question}{Environment.NewLine}";
                // Failed questions show their message instead of the answer.
                riga += o.Success ? Labels.IaPdfAnswer + ": " + o.Answer : Labels.IaColMessage + ": " + o.Message;
                if (!string.IsNullOrWhiteSpace(o.Sources)) riga += Environment.NewLine + Labels.IaColSources + ": " + o.Sources;
                righe.Add(riga);
            }
            // Entries are separated by a blank line, and an empty selection empties the box.
            this._txtDettaglio.Text = string.Join(Environment.NewLine + Environment.NewLine, righe);
        }

        /// <summary>
        /// Ridisegna il thread a partire dalle domande scelte, solo le risposte riuscite. Grafici e analisi si chiedono al Server in un viaggio solo
        /// </summary>
        private void riprendi(List<DomandaAssistenteIaModel> scelte)
        {
            // Ignored while a question is pending, as a new conversation is.
            if (this._inAttesa) return;
            // Only successful rows with text are resumed, oldest first; if none qualify, the
            // current conversation is left untouched.
            List<DomandaAssistenteIaModel> risposte = scelte.Where(w => w.Success && !string.IsNullOrWhiteSpace(w.Answer)).OrderBy(o => o.QuestionDate).ToList();
            if (risposte.Count == 0) return;

            // From here the current thread is replaced.
            this._conversazione.Clear();
            this._blocchi.Children.Clear();
            this._attesa = null;
            int byte0 = 0;
            List<DomandaAssistenteIaModel> turni = new List<DomandaAssistenteIaModel>();
            for (int i = risposte.Count - 1; i >= 0 && turni.Count < MaxTurni; i--)
            {
                // Same limits as storicoDaMandare, counting each answer as cut to
                // MaxRispostaStorico so the resumed thread fits what will be resent: a
                // 500-character question with a 9000-character answer counts 8400.
                int da = risposte[i].Question.Length + Math.Min(MaxRispostaStorico, risposte[i].Answer.Length);
                if (byte0 + da > MaxStorico) break;
                byte0 += da;
                turni.Insert(0, risposte[i]);
            }

            // Si recuperano grafici e analisi da ridisegnare
            DettaglioDomandaAssistenteIa[] dettagli;
            string errore;
            // A synchronous call for all kept turns at once, under the wait cursor, which comes
            // back even if the call throws.
            try { Common.GlobalProperties.GlobalStaticMethods.MouseStateWait(); dettagli = _service.GetDettagliDomandeAssistenteIa(turni.Select(s => s.OperationId).ToArray(), out errore); }
            finally { Common.GlobalProperties.GlobalStaticMethods.MouseStateArrow(); }

            // The first line says how many turns were resumed, which may be fewer than were
            // selected.
            CiD.AddTextBlock(this._blocchi, string.Format(Labels.IaAssistantResumed, turni.Count), TextBlockDictionary.Plain);
            if (errore != null) CiD.AddTextBlock(this._blocchi, string.Format(Labels.IaAssistantDetailsNotRead, errore), TextBlockDictionary.Plain);

            foreach (DomandaAssistenteIaModel turno in turni)
            {
                testo(messaggio(true, $"{turno.UserName} · {turno.QuestionDate:dd/MM HH:mm}"), turno.Question);
                StackPanel scheda = messaggio(false, $"{Labels.IaAssistantName} · {turno.QuestionDate:dd/MM HH:mm}");
                // Details are matched by OperationId; a turn without details is drawn with its
                // text only.
                DettaglioDomandaAssistenteIa d = dettagli == null ? null : dettagli.FirstOrDefault(f => f.OperationId == turno.OperationId);
                // Le fonti salvate tornano sotto la risposta
                string fonti = string.IsNullOrWhiteSpace(turno.Sources) ? "" : Labels.IaColSources + ": " + turno.Sources;
                // The rebuilt response is marked successful so contenutoRisposta draws it like a
                // live answer, and the saved sources serve as the export notes.
                contenutoRisposta(scheda, turno.Question, new ChiediAssistenteIaResponse { Esito = true, Risposta = turno.Answer, AnalisiFatte = d?.AnalisiFatte, Grafici = d?.Grafici, File = d?.File }, fonti);
                if (fonti != "") CiD.AddTextBlock(scheda, fonti, TextBlockDictionary.Plain);

                // Cut the same way as in rispostaArrivata, so resumed turns are resent just like
                // live ones.
                string risposta = turno.Answer.Trim();
                if (risposta.Length > MaxRispostaStorico) risposta = risposta.Substring(0, MaxRispostaStorico) + "...";
                this._conversazione.Add(new TurnoAssistenteIa { Domanda = turno.Question, Risposta = risposta });
            }
            scorriInFondo();
        }

        /// <summary>
        /// Torna alla conversazione; se richiesto riprende le domande scelte nello storico
        /// </summary>
        private void mostraConversazione(bool riprendiSelezionate)
        {
            // Le domande scelte nello storico diventano la conversazione corrente
            if (riprendiSelezionate && this._pannelloStorico.Visibility == Visibility.Visible && this._dtgDomande.SelectedItems.Count > 0)
            {
                // Resumes only from the history view with a selection; the new conversation button
                // passes false and just switches back.
                riprendi(this._dtgDomande.SelectedItems.OfType<DomandaAssistenteIaModel>().ToList());
            }
            // The view switches back even when riprendi did nothing.
            this._pannelloStorico.Visibility = Visibility.Collapsed;
            this._txtTotali.Visibility = Visibility.Collapsed;
            this._btnConversazione.Visibility = Visibility.Collapsed;
            this._scrollConversazione.Visibility = Visibility.Visible;
            this._rigaDomanda.Visibility = Visibility.Visible;
            this._txtSuggerimento.Visibility = Visibility.Visible;
            this._btnStorico.Visibility = Visibility.Visible;
            this._txtDomanda.Focus();
        }

        /// <summary>
        /// Scarica le domande degli ultimi novanta giorni e calcola i totali
        /// </summary>
        private void caricaStorico()
        {
            try
            {
                // Wait cursor around a synchronous call; the finally always restores it.
                GlobalStaticMethods.MouseStateWait();
                // Asks from 90 days before today with no end date.
                var dati = this._service.GetDomandeAssistenteIa(DateTime.Today.AddDays(-GiorniStorico), null, out string errore);

                // "ItemsSource" va azzerata per forzare il ridisegno della tabella
                this._dtgDomande.ItemsSource = null;
                // A null result still gives an empty grid, and the error goes into the totals
                // line.
                this._dtgDomande.ItemsSource = dati ?? new DomandaAssistenteIaModel[0];

                if (dati == null)
                {
                    this._txtTotali.Text = string.Format(Labels.IaHistoryNotRead, errore);
                }
                else
                {
                    // Average throws on an empty array, so an empty list counts 0 seconds.
                    decimal secondi = dati.Length == 0 ? 0 : dati.Average(a => a.TotalSeconds);
                    // Totals list the number of questions, the failed ones, the total cost with
                    // two decimals, the average seconds without decimals and the 90-day span.
                    this._txtTotali.Text = string.Format(Labels.IaAssistantTotals, dati.Length, dati.Count(c => !c.Success), dati.Sum(s => s.CostEur).ToString("0.00"), secondi.ToString("0"), GiorniStorico);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
            finally { GlobalStaticMethods.MouseStateArrow(); }
        }

        /// <summary>
        /// Aggiunge una colonna alla tabella delle domande
        /// </summary>
        private void colonna(string campo, string intestazione, double larghezza, string formato = "", bool unaRiga = false)
        {
            // Columns are one-way and read-only, and the converter is set only when unaRiga is
            // true.
            this._dtgDomande.Columns.Add(new DataGridTextColumnCustom(campo, intestazione, new DataGridLength(larghezza, DataGridLengthUnitType.Star), formato, true, BindingMode.OneWay, UpdateSourceTrigger.PropertyChanged, 0, unaRiga ? (IValueConverter)SuUnaRiga.Istanza : null));
        }
        #endregion

        #region Dispose
        protected override void OnDispose() { }
        protected override void OnFinalize() { }
        #endregion

        /// <summary>
        /// Risposta mostrata nella conversazione: oltre al testo tiene i grafici disegnati, da cui si fanno le immagini del PDF
        /// </summary>
        private class RispostaMostrata
        {
            /// <summary>
            /// The question asked, used for the PDF title and text.
            /// </summary>
            public string Domanda;
            public ChiediAssistenteIaResponse Risposta;
            /// <summary>
            /// Chart blocks as drawn on screen, filled by contenutoRisposta and rendered to images
            /// by salva.
            /// </summary>
            public readonly List<FrameworkElement> Grafici = new List<FrameworkElement>();
        }

        /// <summary>
        /// Nella tabella il testo si mostra su una riga: gli a-capo diventano spazi
        /// </summary>
        private class SuUnaRiga : IValueConverter
        {
            /// <summary>
            /// One shared instance, since the converter holds no state.
            /// </summary>
            public static readonly SuUnaRiga Istanza = new SuUnaRiga();
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                string t = value as string;
                // Non-string values pass through unchanged. Text is split at line breaks, empty
                // pieces are dropped and the rest are trimmed and joined with spaces: "Totale\r\n
                // vendite" becomes "Totale vendite".
                return t == null ? value : string.Join(" ", t.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()));
            }
            /// <summary>
            /// The columns are read-only, so nothing is written back.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
        }
    }
}
