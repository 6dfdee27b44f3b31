using ServiceStack;

namespace Common.Service.ServiceModel.PriceGroups
{
    /// <summary>
    /// The ID of the default price group.
    /// </summary>
    public class GetDefaultPriceGroupRequest : IReturn<GetDefaultPriceGroupResponse>
    {
    }
}
