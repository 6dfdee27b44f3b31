/*
 * Holds one row of grouped ticket data as settable properties, with no logic or validation.
 */
namespace Client.Modules._Documents.Wizard
{
    class TicketsGrouped
    {
        public long TicketNo { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public int TicketNumber { get; set; }
        /// <summary>
        /// Nullable, unlike the other numeric properties, so this value can be left unset.
        /// </summary>
        public double? TicketSingleValue { get; set; }
        public double Total { get; set; }
    }
}
