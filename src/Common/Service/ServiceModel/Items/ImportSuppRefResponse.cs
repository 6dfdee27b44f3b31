/*
 * Reply to ImportSuppRefRequest, built on ResponseModel and adding no members.
 */
using Common.Service.ServiceHelper;

namespace Common.Service.ServiceModel.Items
{
    public class ImportSuppRefResponse : ResponseModel
    {
    }
}
