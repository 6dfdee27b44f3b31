using System;

namespace Common.Service.ServiceModel.Avvisi
{
    /// <summary>
    /// One alert worked out by the server: its kind and level, the figures its text is made of,
    /// the period of the list it opens and whether the user has read or snoozed it.
    /// </summary>
    public class AvvisoModel
    {
        public TipoAvviso Tipo { get; set; }

        public LivelloAvviso Livello { get; set; }

        /// <summary>
        /// How many lots, invoices, receipts or promotions the alert counts.
        /// </summary>
        public decimal Numero { get; set; }

        /// <summary>
        /// The amount in euro the alert counts.
        /// </summary>
        public decimal Importo { get; set; }

        /// <summary>
        /// The days the alert looks ahead or back.
        /// </summary>
        public int Giorni { get; set; }

        /// <summary>
        /// The date of the example named in Esempio.
        /// </summary>
        public DateTime? Data { get; set; }

        /// <summary>
        /// One of the counted elements, shown as an example.
        /// </summary>
        public string Esempio { get; set; }

        public DateTime? ElencoDal { get; set; }

        public DateTime? ElencoAl { get; set; }

        /// <summary>
        /// The items of a stock alert, for an order proposal.
        /// </summary>
        public long[] Articoli { get; set; }

        /// <summary>
        /// The promotions the alert is about.
        /// </summary>
        public long[] Promozioni { get; set; }

        public bool Letto { get; set; }

        /// <summary>
        /// Set while the alert is snoozed, until this time.
        /// </summary>
        public DateTime? RimandatoFino { get; set; }

        /// <summary>
        /// Whether the home window shows the alert in its pop-up panel.
        /// </summary>
        public bool DaMostrare { get; set; }
    }
}
