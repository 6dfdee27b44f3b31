/*
 * Reply to assigning a slave server, adding nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.ServerSlaves
{
    public class AssignServerSlaveResponse : ResponseBase
    {
    }
}
