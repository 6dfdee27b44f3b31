/*
 * Answer to an AddOrUpdatePriceTableRequest; it derives from ResponseModel rather than
 * ResponseBase.
 */
using Common.Service.ServiceHelper;

namespace Common.Service.ServiceModel.PriceTable
{
    public class AddOrUpdatePriceTableResponse : ResponseModel
    {
    }
}
