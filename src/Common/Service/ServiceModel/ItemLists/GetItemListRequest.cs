using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemLists
{
    /// <summary>
    /// Asks for the item list with this key, with its lines.
    /// </summary>
    public class GetItemListRequest : IReturn<GetItemListResponse>
    {
        public GetItemListRequest(long id)
        {
            Id = id;
        }

        public long Id { get; set; }
    }
}
