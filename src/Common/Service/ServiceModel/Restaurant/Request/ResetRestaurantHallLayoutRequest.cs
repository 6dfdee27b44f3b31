using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Brings the hall's tables back to their default layout and drops this service's temporary state.
    /// </summary>
    public class ResetRestaurantHallLayoutRequest : IReturn<ResetRestaurantHallLayoutResponse>
    {
        public ResetRestaurantHallLayoutRequest(long hallId)
        {
            HallId = hallId;
        }

        public long HallId { get; set; }
    }
}
