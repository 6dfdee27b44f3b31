/*
 * Carries the ticket numbers, as strings, found for the requested till and day.
 */
namespace Common.Service.ServiceModel.Documents
{
    public class GetTicketsFromCashDatetimeResponse : DocumentResponseBase
    {
        public string[] Tickets { get; set; }
    }
}
