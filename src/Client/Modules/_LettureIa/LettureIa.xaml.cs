/*
 * Shows a read-only history of AI document readings, filtered by a date range and a reading
 * context, above a grid with one line of totals and one line with the current credit. The
 * constructor builds a Service from the client it is given. createFullGrid creates the filter
 * controls, both text lines and the grid. carica reads those fields, queries the readings and then
 * the balance, and writes the results back. carica runs from AfterLoad and from the Search button,
 * so it relies on createFullGrid having filled the fields first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CR_ClientManagerService;
using Client.Modules._Documents.Wizard;
using Common.Service.ServiceModel;
using Common.Service.ServiceModel.LettureIa;
using static Common.GlobalProperties.GlobalStaticMethods;
using Common.Helper;
using CynerenLabels._Labels;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Client.Services;

namespace Client.Modules._LettureIa
{
    public partial class LettureIa : PageAncestralFullGrid
    {
        /// <summary>
        /// Control fields stay null until createFullGrid assigns them; carica dereferences all of
        /// them.
        /// </summary>
        private DatePicker _dtpDal;
        private DatePicker _dtpAl;
        private ComboBox _cmbContesto;
        private TextBlock _txtCredito;
        private TextBlock _txtTotali;
        private DataGridCustom _dtgLetture;
        private Service _service;
        private ClientManagerService _client;

        public LettureIa(string namePage, ClientManagerService client) : base(Labels.IaReadings, Labels.LoadDocLine_Img, namePage)
        {
            InitializeComponent();
            _client = client;
            // The same service instance serves both queries in carica and is also passed to
            // DocumentiRestanti for the credit estimate.
            _service = new Service(_client);
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            // The first load uses the defaults set in createFullGrid: from one month ago to today,
            // with all contexts.
            carica();
        }

        protected override void createButton(WrapPanel wrapPanel)
        {
            var searchButton = CiD.AddButton(wrapPanel, Labels.Search, Labels.Search_Img, ButtonDictionary.Larger, ImageDictionary.Null, LabelDictionary.ButtonWithText);
            searchButton.Click += (s, e) => carica();
        }

        protected override void createFullGrid(DockPanel dockPanel)
        {
            try
            {
                var filtro = CiD.AddWrapPanel(dockPanel, WrapPanelDictionary.HorizontalWithHeight45);
                DockPanel.SetDock(filtro, Dock.Top);

                _dtpDal = CiD.AddDatePicker(filtro, Labels.DateFrom, LabelDictionary.StackPanelSearch, DatePickerDictionary.WithText);
                _dtpDal.SelectedDate = DateTime.Today.AddMonths(-1);
                _dtpAl = CiD.AddDatePicker(filtro, Labels.DateTo, LabelDictionary.StackPanelSearch, DatePickerDictionary.WithText);
                _dtpAl.SelectedDate = DateTime.Today;
                _cmbContesto = CiD.AddComboBox(filtro, Labels.IaColContext, LabelDictionary.StackPanelSearch, ComboboxDictionary.WithText);
                // The empty key stands for all contexts; carica turns it into null before
                // querying, and the other keys are sent as they are.
                CiD.AddSource(_cmbContesto, new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("", Labels.IaAllContexts),
                    new KeyValuePair<string, string>("bolla", Labels.IaTargetPackingSlip),
                    new KeyValuePair<string, string>("fattura", Labels.IaTargetInvoice)
                }, "Key", "Value");
                _cmbContesto.SelectedValue = "";

                _txtCredito = CiD.AddTextBlock(dockPanel, "", TextBlockDictionary.DocumentLine);
                DockPanel.SetDock(_txtCredito, Dock.Top);
                _txtTotali = CiD.AddTextBlock(dockPanel, "", TextBlockDictionary.DocumentLine);
                DockPanel.SetDock(_txtTotali, Dock.Top);

                _dtgLetture = CiD.AddDataGrid(dockPanel, DataGridDictionary.ReadOnly);
                // Read-only is set on the grid itself as well as on each column.
                _dtgLetture.IsReadOnly = true;

                // Widths are star shares, so they are relative: a 1.1 column gets just over twice
                // the width of a 0.5 column.
                colonna("ReadingDate", Labels.Date, 1.1, "dd/MM/yyyy HH:mm");
                colonna("UserName", Labels.User, 0.8);
                colonna("Context", Labels.IaColContext, 0.6);
                colonna("DocumentType", Labels.IaColReadType, 1.2);
                colonna("SupplierName", Labels.Supplier, 1.8);
                colonna("DocumentNumber", Labels.DocumentCode, 0.9);
                colonna("Pages", Labels.IaColPages, 0.5);
                _dtgLetture.Columns.Add(new DataGridCheckBoxColumnCustom(
                   "Success",
                   Labels.IaColOutcome,
                   new DataGridLength(0.5, DataGridLengthUnitType.Star),
                   true
                   , false
                   , _dtgLetture
                   , null
                   , 0));
                colonna("Message", Labels.IaColMessage, 2);
                colonna("TotalSeconds", Labels.IaColSeconds, 0.6, "0.0");
                colonna("CostEur", Labels.IaColCost, 0.8, "0.000");
                colonna("BalanceAfter", Labels.IaColBalance, 0.8, "0.00");
                colonna("Files", Labels.IaColFiles, 1.5);
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the page can be left with some controls missing, and
                // carica would then fail and log in turn.
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Adds a read-only text column bound to the property named campo, with a star-width share
        /// and an optional display format that defaults to empty.
        /// </summary>
        private void colonna(string campo, string intestazione, double larghezza, string formato = "")
        {
            _dtgLetture.Columns.Add(new DataGridTextColumnCustom(
                campo,
                intestazione,
                new DataGridLength(larghezza, DataGridLengthUnitType.Star),
                formato,
                isReadOnly: true));
        }

        /// <summary>
        /// Refreshes the grid and both summary lines from the current filters. The wait cursor is
        /// always restored in finally, even when a call throws.
        /// </summary>
        private void carica()
        {
            try
            {
                MouseStateWait();
                // An empty selection means all contexts and is sent as null.
                string esito = _cmbContesto.SelectedValue as string;
                string descrizioni;
                // A null result means the history could not be read, and descrizioni then supplies
                // the text shown in its place.
                LetturaIaModel[] letture = _service.GetLettureIa(_dtpDal.SelectedDate, _dtpAl.SelectedDate, string.IsNullOrEmpty(esito) ? null : esito, out descrizioni);
                // Clearing the source first makes the grid rebind even when the same array
                // instance comes back.
                _dtgLetture.ItemsSource = null;
                // When the read fails the grid is emptied rather than keeping the previous rows.
                _dtgLetture.ItemsSource = letture ?? new LetturaIaModel[0];
                if (letture == null)
                {
                    _txtTotali.Text = string.Format(Labels.IaHistoryNotRead, descrizioni);
                }
                else
                {
                    int falliti = letture.Count(c => !c.Success);
                    // Average throws on an empty sequence, so an empty result reports 0. For
                    // example, times of 2.0 and 4.0 seconds give 3.
                    decimal mediaSecondi = letture.Length == 0 ? 0 : letture.Average(a => a.TotalSeconds);
                    // With three readings, one of them failed, and pages 2, 1 and 4, the totals
                    // line gets 3, 1 and 7, plus the summed cost and the rounded mean time.
                    _txtTotali.Text = string.Format(Labels.IaReadingsTotals, letture.Length, falliti, letture.Sum(s => s.Pages), letture.Sum(s => s.CostEur).ToString("0.00"), mediaSecondi.ToString("0"));
                }

                SaldoIaResponse saldo = _service.SaldoIa();
                // A non-blank Problema counts as a failure even when a response came back.
                if (saldo == null || !string.IsNullOrWhiteSpace(saldo.Problema))
                {
                    // When saldo is null the placeholder is filled with null, so no reason is
                    // shown.
                    _txtCredito.Text = string.Format(Labels.IaCreditNotRead, saldo?.Problema);
                }
                else
                {
                    // A null estimate switches to the message that omits the remaining document
                    // count.
                    int? stimaDocumenti = LetturaIaDocumento.DocumentiRestanti(_service, saldo.Saldo);
                    _txtCredito.Text = stimaDocumenti.HasValue ? string.Format(Labels.IaCurrentCredit, saldo.Saldo.ToString("0.00"), stimaDocumenti.Value, saldo.LimiteNegativo.ToString("0")) : string.Format(Labels.IaCurrentCreditNoEstimate, saldo.Saldo.ToString("0.00"), saldo.LimiteNegativo.ToString("0"));
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                MouseStateArrow();
            }
        }

        protected override void OnDispose()
        {
        }

        protected override void OnFinalize()
        {
        }
    }
}
