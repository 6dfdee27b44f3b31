/*
 * Reply to GetTicketsTypesRequest, carrying the ticket types that match its filter.
 */
using Common.Model;

namespace Common.Service.ServiceModel.TicketsTypes
{
    public class GetTicketsTypesResponse : ResponseBase
    {
        public TicketsTypeModel[] TicketsTypes { get; set; }
    }
}
