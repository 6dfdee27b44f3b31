using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Adds a table during the service; with no hall the server creates one for it.
    /// </summary>
    public class AddRestaurantTableOnTheFlyRequest : IReturn<AddRestaurantTableOnTheFlyResponse>
    {
        public AddRestaurantTableOnTheFlyRequest(long? hallId, string table, int seats, bool onlyThisService, string username)
        {
            HallId = hallId;
            Table = table;
            Seats = seats;
            OnlyThisService = onlyThisService;
            Username = username;
        }

        public long? HallId { get; set; }

        public string Table { get; set; }

        public int Seats { get; set; }

        public bool OnlyThisService { get; set; }

        public string Username { get; set; }
    }
}
