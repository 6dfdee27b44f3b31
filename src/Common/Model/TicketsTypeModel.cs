/*
 * A ticket type: its code, description and optional value per ticket.
 */
namespace Common.Model
{
    public class TicketsTypeModel : Models
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public double? ValueForTicket { get; set; }
    }
}
