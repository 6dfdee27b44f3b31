using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Users
{
    /// <summary>
    /// Asks how many users match the filter (its page is not applied).
    /// </summary>
    public class GetUsersCountRequest : IReturn<GetUsersCountResponse>
    {
        public GetUsersCountRequest(UsersFilter filter)
        {
            Filter = filter;
        }

        public UsersFilter Filter { get; set; }
    }
}
