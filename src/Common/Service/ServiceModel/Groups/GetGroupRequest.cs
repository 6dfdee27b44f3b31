using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Groups
{
    /// <summary>
    /// Asks for one group with its lines; with includeUseCount the server also counts where the group is used.
    /// </summary>
    public class GetGroupRequest : IReturn<GetGroupResponse>
    {
        public GetGroupRequest(long id, bool includeUseCount)
        {
            Id = id;
            IncludeUseCount = includeUseCount;
        }

        public long Id { get; set; }

        public bool IncludeUseCount { get; set; }
    }
}
