using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks for one item: the one with the ID when it is given, otherwise the first that matches the filter, with the lists the filter asks for.
    /// </summary>
    public class GetItemRequest : IReturn<GetItemResponse>
    {
        public GetItemRequest(long? id, ItemsFilter filter)
        {
            ID = id;
            Filter = filter;
        }

        public long? ID { get; set; }

        public ItemsFilter Filter { get; set; }
    }
}
