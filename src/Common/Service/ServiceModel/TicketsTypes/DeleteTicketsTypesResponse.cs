/*
 * Reply to DeleteTicketsTypesRequest, adding nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.TicketsTypes
{
    public class DeleteTicketsTypesResponse : ResponseBase
    {
    }
}
