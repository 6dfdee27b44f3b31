using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.TicketsTypes
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateTicketsTypeRequest : IReturn<AddOrUpdateTicketsTypeResponse>
    {
        public AddOrUpdateTicketsTypeRequest(TicketsTypeModel ticketsType)
        {
            TicketsType = ticketsType;
        }

        public TicketsTypeModel TicketsType { get; set; }
    }
}
