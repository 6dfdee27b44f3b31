/*
 * Request to delete the ticket types in the array; through ServiceStack's IReturn it declares
 * DeleteTicketsTypesResponse as its typed reply.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.TicketsTypes
{
    /// <summary>
    /// Deletes the ticket types given.
    /// </summary>
    public class DeleteTicketsTypesRequest : IReturn<DeleteTicketsTypesResponse>
    {
        public DeleteTicketsTypesRequest(TicketsTypeModel[] ticketsTypes)
        {
            TicketsTypes = ticketsTypes;
        }

        public TicketsTypeModel[] TicketsTypes { get; set; }
    }
}
