/*
 * Reply to DeleteServerSlavesRequest, adding nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.ServerSlaves
{
    public class DeleteServerSlavesResponse : ResponseBase
    {
    }
}
