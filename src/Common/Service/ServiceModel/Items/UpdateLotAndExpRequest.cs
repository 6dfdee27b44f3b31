using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Stores the lot codes and expiries of the lots given.
    /// </summary>
    public class UpdateLotAndExpRequest : IReturn<UpdateLotAndExpResponse>
    {
        public UpdateLotAndExpRequest(ItemLotsAndExpirationModel[] lotsAndExpirations)
        {
            LotsAndExpirations = lotsAndExpirations;
        }

        public ItemLotsAndExpirationModel[] LotsAndExpirations { get; set; }
    }
}
