/*
 * Shows the alerts page: it loads the current alerts in the background, draws one card per alert
 * and lets the user act on each one. Aggiorna fetches the alerts off the UI thread and hands them
 * to mostra on the dispatcher; mostra stores them in _mostrati, sorts them and builds a card for
 * each through scheda. Each card's buttons open the related lists, prepare a draft promotion or
 * order through the proposal engine, mark the alert read or snooze it. Mark-read and snooze report
 * failures in the card's own status line, and on success they call Aggiorna again so the list and
 * the bell count match the server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Client.Services;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Service.ServiceModel.Avvisi;
using Common.Service.ServiceModel.LettureIa;
using Common.Service.ServiceModel.SellPromo.Response;
using CR_ClientManagerService;
using VisualApplicationFramework;

namespace Client.Modules._Avvisi
{
    /// <summary>Logica di interazione per Avvisi.xaml</summary>
    public partial class Avvisi : VisualApplicationFramework.PageAncestralFullGrid
    {
        public Avvisi(String namePage, ClientManagerService client) : 
                base(NerpLabels._Labels.Labels.Alerts, NerpLabels._Labels.Labels.Alerts_Img, namePage)
        {
            this.InitializeComponent();

            this._client = client;
            this._service = new Client.Services.Service(this._client);
            // Computed once, when the page is built: the user counts as administrator when a token
            // exists and its user level is Admin or higher. A missing token or user gives false,
            // so the admin-only proposal buttons stay hidden.
            this._amministratore = GlobalProperty.Instance().Token != null &&
                                   GlobalProperty.Instance().Token.User?.UserLevel >= Common.Enum.UserLevel.Admin;
        }

        /// <summary>Gli strumenti del motore di proposte.</summary>
        private const String StrumentoOrdine = "proposta_ordine";
        /// <summary>
        /// Tool names sent as AnalisiIaModel.Strumento by prepara; StrumentoOrdine comes from the
        /// stock alerts, StrumentoPromozione from the expiry alerts.
        /// </summary>
        private const String StrumentoPromozione = "proposta_promozione";

        /// <summary>Oltre questo numero il pulsante apre l'elenco delle promozioni, non la singola.</summary>
        private const Int32 MaxPromozioniDaAprire = 5;

        /// <summary>
        /// Status line above the list; mostra writes the load outcome here and the mark-all button
        /// writes its failures here.
        /// </summary>
        private TextBlock _txtStato;
        /// <summary>
        /// Container that mostra clears and refills with one card per alert on every reload.
        /// </summary>
        private StackPanel _elenco;
        private Button _btnAggiorna;
        private Button _btnTuttiLetti;

        /// <summary>Gli avvisi mostrati, per «segna tutti letti».</summary>
        private AvvisoModel[] _mostrati;

        /// <summary>
        /// Read-only after construction, so a change of user level shows up only in a newly built
        /// page.
        /// </summary>
        private readonly Boolean _amministratore;

        private Client.Services.Service _service;
        private ClientManagerService _client;

        /// <summary>
        /// The first load of the list happens here, once the base page has finished loading.
        /// </summary>
        protected override void AfterLoad(Object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            this.Aggiorna();
        }

        protected override void createButton(WrapPanel wrapPanel)
        {
            this._btnAggiorna = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.AlertsRefresh,
                NerpLabels._Labels.Labels.Update_Img, ButtonDictionary.Add_32x32);
            // The same reload path as after a successful mark-read or snooze.
            this._btnAggiorna.Click += (s, e) => this.Aggiorna();

            this._btnTuttiLetti = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.AlertsMarkAllRead,
                NerpLabels._Labels.Labels.Confirm_Img, ButtonDictionary.Add_32x32);
            // Sends only the types of the shown alerts that are still unread; if every alert is
            // read the array is empty and segnaLetti returns without a call.
            this._btnTuttiLetti.Click += (s, e) => this.segnaLetti(
                this._mostrati.Where(w => !w.Letto).Select(x => x.Tipo).ToArray(),
                m => this._txtStato.Text = m);
            // Starts disabled; mostra enables it once there is at least one unread alert.
            this._btnTuttiLetti.IsEnabled = false;
        }

        /// <summary>
        /// Builds the scrollable body: a status line followed by the alert list. Horizontal
        /// scrolling is turned off so the cards fit the page width.
        /// </summary>
        protected override void createFullGrid(DockPanel dockPanel)
        {
            try
            {
                ScrollViewer scrollViewer = CiD.AddScrollView(dockPanel);
                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;

                StackPanel stackPanel = CiD.AddStackPanel(scrollViewer, StackPanelDictionary.Vertical, false);

                this._txtStato = CiD.AddTextBlock(stackPanel, "", TextBlockDictionary.SubScript);
                this._elenco = CiD.AddStackPanel(stackPanel, StackPanelDictionary.Popup, false);
            }
            catch (Exception ex)
            {
                // A failure here is only logged, which leaves _txtStato and _elenco unset.
                Logger.Error(ex);
            }
        }

        /// <summary>Ricarica gli avvisi e il numero nella campanella.</summary>
        public void Aggiorna()
        {
            // The null checks cover a call made before createButton has built the buttons.
            // Disabling the button keeps the user from starting a second load while one is still
            // running.
            if (this._btnAggiorna != null)
                this._btnAggiorna.IsEnabled = false;

            // The service reports its problem through an out parameter, which a lambda cannot hand
            // out of the task, so the response and the message travel together in a KeyValuePair.
            Task.Run(() =>
            {
                String problema;
                GetAvvisiResponse r = this._service.GetAvvisi(false, true, out problema);
                return new KeyValuePair<GetAvvisiResponse, String>(r, problema);
            }).ContinueWith(t => this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (t.IsFaulted)
                        Logger.Error(t.Exception);

                    // On a fault the response is null and the message comes from the innermost
                    // exception, so mostra shows it with the not-read text.
                    this.mostra(t.IsFaulted ? null : t.Result.Key, t.IsFaulted ? t.Exception.GetBaseException().Message : t.Result.Value);

                    if (!t.IsFaulted)
                    {
                        //----il numero nella campanella segue ogni ricaricamento
                        if (t.Result.Key != null)
                            (GlobalProperty.Instance().Home as VisualApplicationFramework.Home)?.MostraAvvisi(t.Result.Key);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
                finally
                {
                    // Runs after success, fault or an exception in mostra, so the refresh button
                    // is always enabled again.
                    if (this._btnAggiorna != null)
                        this._btnAggiorna.IsEnabled = true;
                }
            })));
        }

        /// <summary>
        /// Rebuilds the list from a response. Both a null response with a message (failed read) and
        /// a null response with no message (server not updated) end with an empty list and only a
        /// status text.
        /// </summary>
        private void mostra(GetAvvisiResponse r, String problema)
        {
            this._elenco.Children.Clear();

            // Kept only while alerts are active. When they are switched off, _mostrati is empty,
            // so mark-all stays disabled even if the response carries alerts.
            this._mostrati = r?.Attivi == true ? (r.Avvisi ?? new AvvisoModel[0]) : new AvvisoModel[0];

            if (this._btnTuttiLetti != null)
                this._btnTuttiLetti.IsEnabled = this._mostrati.Any(a => !a.Letto);

            if (r == null)
            {
                this._txtStato.Text = problema == null
                    ? NerpLabels._Labels.Labels.AlertsServerNotUpdated
                    : String.Format(NerpLabels._Labels.Labels.AlertsNotRead, problema);
                return;
            }

            if (!r.Attivi)
            {
                this._txtStato.Text = NerpLabels._Labels.Labels.AlertsOff;
                return;
            }

            //----l'ora dell'ultimo calcolo, non dell'apertura
            this._txtStato.Text = String.Format(NerpLabels._Labels.Labels.AlertsUpdatedAt,
                r.Calcolati.ToString("HH:mm", CultureInfo.CurrentCulture));

            // A null Avvisi array is treated like an empty one.
            AvvisoModel[] avvisi = r.Avvisi ?? new AvvisoModel[0];

            if (avvisi.Length == 0)
            {
                CiD.AddTextBlock(this._elenco, NerpLabels._Labels.Labels.AlertsNone, TextBlockDictionary.Description);
                return;
            }

            //----prima quelli non messi da parte, poi per gravità e, a parità, per tipo
            foreach (AvvisoModel a in avvisi.OrderBy(o => TestiAvvisi.DaParte(o)).ThenByDescending(o => o.Livello).ThenBy(o => (Int32) o.Tipo))
                this.scheda(a);
        }

        /// <summary>
        /// Builds one bordered card: level, title, optional detail, snooze time, read note, a row
        /// of buttons chosen by Tipo, and a hidden result line.
        /// </summary>
        private void scheda(AvvisoModel a)
        {
            StackPanel stack = CiD.AddStackPanel(CiD.AddBorder(this._elenco, TestiAvvisi.StileScheda(a)),
                StackPanelDictionary.Popup, false);

            //----prima la gravità, in un colore proprio
            CiD.AddTextBlock(stack, TestiAvvisi.Livello(a.Livello), TestiAvvisi.StileLivello(a.Livello));
            CiD.AddTextBlock(stack, TestiAvvisi.Titolo(a), TextBlockDictionary.ItemListTitle);

            String dettaglio = TestiAvvisi.Dettaglio(a);
            if (dettaglio != null)
                CiD.AddTextBlock(stack, dettaglio, TextBlockDictionary.SubScript);

            if (a.RimandatoFino.HasValue)
                CiD.AddTextBlock(stack, TestiAvvisi.Rimandato(a.RimandatoFino.Value), TextBlockDictionary.SubScript);

            //----un avviso letto non sparisce
            if (a.Letto)
                CiD.AddTextBlock(stack, NerpLabels._Labels.Labels.AlertsReadNote, TextBlockDictionary.SubScript);

            WrapPanel pulsanti = CiD.AddWrapPanel(stack);
            // Per-card result line. Its scrivi callback is handed to the actions so each message
            // shows under the card that started it.
            TextBlock esito = CiD.AddTextBlock(stack, "", TextBlockDictionary.SubScript);
            esito.Visibility = Visibility.Collapsed;

            Action<String> scrivi = testo =>
            {
                esito.Text = testo ?? "";
                // A null or empty text hides the line again. prepara relies on this to clear its
                // message when nothing was opened.
                esito.Visibility = String.IsNullOrEmpty(testo) ? Visibility.Collapsed : Visibility.Visible;
            };

            switch (a.Tipo)
            {
                case TipoAvviso.ScadenzaOggi:
                case TipoAvviso.ScadenzaIeri:
                case TipoAvviso.ScadenzaTra:
                case TipoAvviso.ScadenzaIncasso:
                    // Every expiry type gets the lots list, which apriLotti opens only when the
                    // alert has an ElencoAl date.
                    CiD.AddButton(pulsanti, NerpLabels._Labels.Labels.AlertsOpenList, NerpLabels._Labels.Labels.LotsAndExp_Img,
                                  ButtonDictionary.Add_32x32).Click += (s, e) => this.apriLotti(a);

                    //----la proposta di promozione solo per l'amministratore: agli altri resta l'elenco delle scadenze
                    if (this._amministratore && (a.Tipo == TipoAvviso.ScadenzaOggi || a.Tipo == TipoAvviso.ScadenzaIeri))
                        CiD.AddButton(pulsanti, NerpLabels._Labels.Labels.AlertsPrepareLastCall, NerpLabels._Labels.Labels.SellPromo_Img,
                                      ButtonDictionary.Add_32x32).Click += (s, e) =>
                            this.prepara(a, Avvisi.StrumentoPromozione,
                                new ParametriAnalisiIa { Tipo = "scadenza", Giorni = a.Giorni }, scrivi);
                    break;

                case TipoAvviso.RateIncassoOggi:
                case TipoAvviso.RateIncassoScadute:
                case TipoAvviso.RatePagamentoOggi:
                case TipoAvviso.RatePagamentoScadute:
                case TipoAvviso.RateRiba:
                    CiD.AddButton(pulsanti, NerpLabels._Labels.Labels.AlertsOpenList, NerpLabels._Labels.Labels.Rates_Img,
                                  ButtonDictionary.Add_32x32).Click += (s, e) => this.apriRate(a);
                    break;

                case TipoAvviso.SottoScortaFornitore:
                case TipoAvviso.RiordinoTeorico:
                    //----la bozza d'ordine, per l'amministratore, quando l'avviso porta degli articoli
                    if (this._amministratore && (a.Articoli?.Length ?? 0) > 0)
                        CiD.AddButton(pulsanti, NerpLabels._Labels.Labels.AlertsPrepareOrder, NerpLabels._Labels.Labels.Orders_Img,
                                      ButtonDictionary.Add_32x32).Click += (s, e) =>
                            this.prepara(a, Avvisi.StrumentoOrdine, new ParametriAnalisiIa { Articoli = a.Articoli }, scrivi);

                    this.aggiungiApriPromozioni(pulsanti, a);
                    break;

                case TipoAvviso.PromoPianificataInScadenza:
                case TipoAvviso.PromoParagonabileFine:
                    this.aggiungiApriPromozioni(pulsanti, a);
                    break;
            }

            // Only unread alerts get a mark-read button. A successful mark triggers a reload,
            // which then shows the read note in place of this button.
            if (!a.Letto)
                CiD.AddButton(pulsanti, NerpLabels._Labels.Labels.AlertsMarkRead, NerpLabels._Labels.Labels.Confirm_Img,
                              ButtonDictionary.Add_32x32).Click += (s, e) => this.segnaLetti(new[] { a.Tipo }, scrivi);

            // Snooze buttons appear only for alerts not already set aside. The false argument
            // snoozes by the hour, the true one until tomorrow.
            if (!TestiAvvisi.DaParte(a))
            {
                CiD.AddButton(pulsanti, NerpLabels._Labels.Labels.AlertsSnoozeHour, NerpLabels._Labels.Labels.Events_Img,
                              ButtonDictionary.Add_32x32).Click += (s, e) => this.rimanda(a, false, scrivi);
                CiD.AddButton(pulsanti, NerpLabels._Labels.Labels.AlertsSnoozeTomorrow, NerpLabels._Labels.Labels.Calendar_Img,
                              ButtonDictionary.Add_32x32).Click += (s, e) => this.rimanda(a, true, scrivi);
            }
        }

        /// <summary>
        /// Marks the given alert types read on a background task. A null result means success and
        /// leads to a full reload. Any other text, including a fault's innermost message, is shown
        /// through scrivi.
        /// </summary>
        private void segnaLetti(TipoAvviso[] tipi, Action<String> scrivi)
        {
            if (tipi.Length == 0)
                return;

            Task.Run(() => this._service.SegnaAvvisiLetti(tipi)).ContinueWith(t => this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (t.IsFaulted)
                        Logger.Error(t.Exception);

                    String esito = t.IsFaulted ? t.Exception.GetBaseException().Message : t.Result;

                    if (esito != null)
                        scrivi(String.Format(NerpLabels._Labels.Labels.AlertsMarkReadFailed, esito));
                    else
                        this.Aggiorna();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            })));
        }

        /// <summary>Aggiunge il pulsante che apre le promozioni dell'avviso.</summary>
        private void aggiungiApriPromozioni(WrapPanel pulsanti, AvvisoModel a)
        {
            // A null Promozioni array counts as zero, and no button is added. One promotion uses
            // the singular label, more use the plural.
            Int32 n = a.Promozioni?.Length ?? 0;

            if (n == 0)
                return;

            CiD.AddButton(pulsanti, n == 1 ? NerpLabels._Labels.Labels.AlertsOpenPromo : NerpLabels._Labels.Labels.AlertsOpenPromos,
                          NerpLabels._Labels.Labels.SellPromo_Img, ButtonDictionary.Add_32x32).Click += (s, e) =>
                this.apriPromozioni(a.Promozioni);
        }

        /// <summary>
        /// Opens the lots and expirations page with a window name of its own for this page, then
        /// filters it by the alert's date range.
        /// </summary>
        private void apriLotti(AvvisoModel a)
        {
            try
            {
                if (!a.ElencoAl.HasValue)
                    return;

                GlobalStaticMethods.MouseStateWait();

                Object page = this.ShowWindows(typeof(Client.Modules._ItemsLotsAndExpirations.ItemsLotsAndExpirations),
                    "ItemsLotsAndExpirations_Avvisi", new Object[] { this._client });

                // ShowWindows may return something other than that page; in that case no filter is
                // applied.
                if (!(page is Modules._ItemsLotsAndExpirations.ItemsLotsAndExpirations lotti))
                    return;

                // Without ElencoDal the range starts at ElencoAl itself. The end passed on is
                // midnight after ElencoAl's day: an ElencoAl on day D at 15:00 becomes D+1 at
                // 00:00.
                DateTime dal = a.ElencoDal ?? a.ElencoAl.Value;
                DateTime al = a.ElencoAl.Value.Date;

                lotti.FiltraScadenze(dal, al.AddDays(1));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                GlobalStaticMethods.MouseStateArrow();
            }
        }

        private void apriRate(AvvisoModel a)
        {
            try
            {
                GlobalStaticMethods.MouseStateWait();

                // Only these two types take the Passive cycle and the supplier label. Every
                // other instalment type opens the Active cycle with the customer label.
                Boolean fornitori = a.Tipo == TipoAvviso.RatePagamentoOggi
                                 || a.Tipo == TipoAvviso.RatePagamentoScadute;

                // The cycle is part of the window name, so the customer and supplier instalment
                // lists opened from here get different names.
                CycleType ciclo = fornitori ? CycleType.Passive : CycleType.Active;

                Object page = this.ShowWindows(typeof(Client.Modules._Rates.Rates),
                    $"{"Rates"}_{ciclo}_{"Avvisi"}", new Object[]
                    {
                        this._client, ciclo,
                        fornitori ? NerpLabels._Labels.Labels.RatesSupp : NerpLabels._Labels.Labels.RatesCust,
                        NerpLabels._Labels.Labels.Rates_Img.ToBitmap()
                    });

                // Unlike apriLotti, both dates pass through as nullable values.
                if (page is Modules._Rates.Rates r)
                    r.FiltraScadenze(a.ElencoDal, a.ElencoAl);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                GlobalStaticMethods.MouseStateArrow();
            }
        }

        /// <summary>Apre le promozioni a schermo: poche, ciascuna nella sua finestra; troppe, l'elenco.</summary>
        private void apriPromozioni(Int64[] promozioni)
        {
            try
            {
                GlobalStaticMethods.MouseStateWait();

                // With MaxPromozioniDaAprire at 5, six or more promotions open the general
                // sell-promotion list instead; five or fewer open one wizard each.
                if (promozioni.Length > Avvisi.MaxPromozioniDaAprire)
                {
                    this.ShowWindows(typeof(Client.Modules._SellPromo.SellPromo), "SellPromo_Sell", new Object[]
                    {
                        this._client, Common.Enum.PromoType.Sell
                    });
                    return;
                }

                foreach (Int64 id in promozioni)
                {
                    // Each promotion is read again by ID, with its lines, before its wizard is
                    // opened. These calls run on the calling thread, one per ID.
                    GetSellPromoResponse r = this._service.GetSellPromos(new Common.Model.Filter.SellPromoFilter(Common.Enum.PromoType.Sell)
                    {
                        ID = id,
                        IsOrLogic = false,
                        WithLine = true
                    });

                    Common.Model.SellPromoModel promo = r?.SellPromoModels?.FirstOrDefault();

                    if (promo == null)
                        continue;      //----cancellata nel frattempo

                    // The window name includes the promotion ID, so each promotion gets its own
                    // name.
                    this.ShowWindows(typeof(Modules._SellPromo.Wizard.Wizard_SellPromoSell), $"{"Wizard_SellPromoSell"}{id}", new Object[]
                    {
                        this._client, promo, NerpLabels._Labels.Labels.EditSellPromoSell,
                        NerpLabels._Labels.Labels.SellPromo_Img.ToBitmap(), this._service
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                GlobalStaticMethods.MouseStateArrow();
            }
        }

        /// <summary>Prepara la bozza con lo strumento indicato e la apre a schermo.</summary>
        private void prepara(AvvisoModel a, String strumento, ParametriAnalisiIa parametri, Action<String> scrivi)
        {
            String json;

            // The parameters go to the service as a JSON string: they are serialized with
            // DataContractJsonSerializer and the bytes decoded as UTF-8.
            using (MemoryStream ms = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(ParametriAnalisiIa)).WriteObject(ms, parametri);
                json = Encoding.UTF8.GetString(ms.ToArray());
            }

            AnalisiIaModel analisi = new AnalisiIaModel
            {
                Strumento = strumento,
                Parametri = json
            };

            // The waiting message goes up right away; the outcome message later replaces it on the
            // same card.
            scrivi(NerpLabels._Labels.Labels.AlertsPreparing);

            //----può durare qualche secondo: intanto la pagina resta usabile
            Task.Run(() =>
            {
                String problema;
                PreparaPropostaIaResponse r = this._service.PreparaPropostaIa(analisi, out problema);
                return new KeyValuePair<PreparaPropostaIaResponse, String>(r, problema);
            }).ContinueWith(t => this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (t.IsFaulted)
                        Logger.Error(t.Exception);

                    // A null response, whether from a fault or from the service, shows the failure
                    // text with the exception message or the service's problem.
                    PreparaPropostaIaResponse r = t.IsFaulted ? null : t.Result.Key;

                    if (r == null)
                    {
                        scrivi(String.Format(NerpLabels._Labels.Labels.AlertsPrepareFailed,
                            t.IsFaulted ? t.Exception.GetBaseException().Message : t.Result.Value));
                        return;
                    }

                    //----la promozione in una finestra di promozione, gli ordini in una finestra per fornitore
                    if (r.Promozione != null)
                    {
                        // The window name carries the alert type, so drafts started from different
                        // alert types get different names.
                        this.ShowWindows(typeof(Modules._SellPromo.Wizard.Wizard_SellPromoSell),
                            $"{"Wizard_SellPromoSell"}0Avv{a.Tipo}", new Object[]
                        {
                            this._client, r.Promozione, NerpLabels._Labels.Labels.AddSellPromoSell,
                            NerpLabels._Labels.Labels.SellPromo_Img.ToBitmap(), this._service
                        });

                        scrivi(String.Format(NerpLabels._Labels.Labels.IaAssistantProposalOpened, r.Promozione.Description));
                        return;
                    }

                    OrderModel[] ordini = r.Ordini ?? new OrderModel[0];

                    if (ordini.Length == 0)
                    {
                        scrivi(NerpLabels._Labels.Labels.IaAssistantNothingToOrder);
                        return;
                    }

                    //----con più d'un fornitore si sceglie quali aprire
                    OrderModel[] aprire = ordini.Length == 1 ? ordini : this.scegliOrdini(ordini);

                    foreach (OrderModel o in aprire)
                    {
                        // One wizard per chosen order, named by supplier ID and alert type.
                        this.ShowWindows(typeof(Client.Modules._Orders.Wizard.Wizard_Order),
                            $"{"Wizard_Order"}0Avv{o._suppId}_{a.Tipo}", new Object[]
                        {
                            o, NerpLabels._Labels.Labels.AddOrder, NerpLabels._Labels.Labels.itemlists_img.ToBitmap(),
                            this._client, this._service
                        });
                    }

                    // If nothing was chosen the empty text hides the result line. Otherwise the
                    // supplier names are joined with commas, and a missing Supplier adds an empty
                    // entry.
                    scrivi(aprire.Length == 0
                        ? ""
                        : String.Format(NerpLabels._Labels.Labels.IaAssistantProposalOpened,
                            String.Join(", ", aprire.Select(s => s.Supplier?.Society))));
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            })));
        }

        /// <summary>Fa scegliere quali bozze d'ordine aprire.</summary>
        private OrderModel[] scegliOrdini(OrderModel[] ordini)
        {
            PopUp popUp = new PopUp(VisualApplicationFramework.TypePopUp.Question, NerpLabels._Labels.Labels.IaAssistantChooseOrders,
                    this, TextBlockDictionary.PopUpTitleQuestion, LabelDictionary.Popup_MessageLabel, WindowsDictionary.Popup_Windows, null);

            List<KeyValuePair<CheckBox, OrderModel>> righe = new List<KeyValuePair<CheckBox, OrderModel>>();

            foreach (OrderModel o in ordini)
            {
                CheckBox cb = CiD.AddCheckBox(popUp.ControlWrapPanel,
                    String.Format(NerpLabels._Labels.Labels.IaAssistantOrderSummary,
                        o.Supplier?.Society, o.OrderLinesItem?.Length ?? 0, o.TotalNoVat.ToString("#,##0.00", CultureInfo.CurrentCulture)));

                cb.IsChecked = true;
                righe.Add(new KeyValuePair<CheckBox, OrderModel>(cb, o));
            }

            popUp.ShowEx();

            if (!(popUp.DialogResult ?? false))
                return new OrderModel[0];

            return righe.Where(w => w.Key.IsChecked.GetValueOrDefault()).Select(s => s.Value).ToArray();
        }

        /// <summary>Rimanda l'avviso all'ora successiva o a domani, poi ricarica.</summary>
        private void rimanda(AvvisoModel a, Boolean finoADomani, Action<String> scrivi)
        {
            Task.Run(() => this._service.RimandaAvviso(a.Tipo, finoADomani))
                .ContinueWith(t => this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (t.IsFaulted)
                            Logger.Error(t.Exception);

                        String esito = t.IsFaulted ? t.Exception.GetBaseException().Message : t.Result;

                        if (esito != null)
                            scrivi(String.Format(NerpLabels._Labels.Labels.AlertsSnoozeFailed, esito));
                        else
                            this.Aggiorna();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                })));
        }

        /// <summary>
        /// Both hooks are empty: the page does no extra work on dispose or finalize.
        /// </summary>
        protected override void OnDispose()
        {
        }

        protected override void OnFinalize()
        {
        }
    }
}
