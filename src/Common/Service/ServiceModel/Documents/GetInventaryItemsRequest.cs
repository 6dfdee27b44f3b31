using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the items the inventory template lists.
    /// </summary>
    public class GetInventaryItemsRequest : IReturn<GetInventaryItemsResponse>
    {
    }
}
