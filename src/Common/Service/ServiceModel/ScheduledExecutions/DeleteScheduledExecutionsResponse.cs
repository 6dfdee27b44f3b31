/*
 * Answer to DeleteScheduledExecutionsRequest, built on ResponseModel from ServiceHelper and adding
 * no members.
 */
using Common.Service.ServiceHelper;

namespace Common.Service.ServiceModel.ScheduledExecutions
{
    public class DeleteScheduledExecutionsResponse : ResponseModel
    {
    }
}
