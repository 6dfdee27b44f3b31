/*
 * Reply to GetTicketsTypesCountRequest; Count holds the number of matching ticket types.
 */
namespace Common.Service.ServiceModel.TicketsTypes
{
    public class GetTicketsTypesCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
