using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Users
{
    /// <summary>
    /// Asks for the users that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetUsersRequest : IReturn<GetUsersResponse>
    {
        public GetUsersRequest(UsersFilter filter)
        {
            Filter = filter;
        }

        public UsersFilter Filter { get; set; }
    }
}
