using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemLists
{
    /// <summary>
    /// Makes a new item list of the items given, under the user's name, described by the code of the document it comes from.
    /// </summary>
    public class CreateItemListFromDocRequest : IReturn<CreateItemListFromDocResponse>
    {
        public CreateItemListFromDocRequest(long[] itemIds, string user, string documentCode)
        {
            ItemIds = itemIds;
            User = user;
            DocumentCode = documentCode;
        }

        public long[] ItemIds { get; set; }

        public string User { get; set; }

        public string DocumentCode { get; set; }
    }
}
