using System;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.ItemLists;

namespace Client.Services
{
    public partial class Service
    {
        #region ItemLists

        /// <summary>
        /// The item lists that match the filter (one page of them when the filter carries one),
        /// or null when the call fails.
        /// </summary>
        public ItemListModel[] GetItemLists(ItemListFilter filter)
        {
            return post(new GetItemListsRequest(filter))?.ItemListModels;
        }

        /// <summary>
        /// How many item lists match the filter; 0 when the call fails.
        /// </summary>
        public int GetItemListsCount(ItemListFilter filter)
        {
            return post(new GetItemListsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The server's answer with the list; when the call fails, an answer with Result false
        /// and no list.
        /// </summary>
        public GetItemListResponse GetItemList(long id)
        {
            return post(new GetItemListRequest(id)) ?? new GetItemListResponse();
        }

        /// <summary>
        /// The server's answer; when the call fails, an answer with Result false.
        /// </summary>
        public DeleteItemListsResponse DeleteItemLists(params ItemListModel[] itemLists)
        {
            return post(new DeleteItemListsRequest(itemLists)) ?? new DeleteItemListsResponse();
        }

        /// <summary>
        /// The server's answer with the list as stored, or null when the save failed.
        /// </summary>
        public AddOrUpdateItemListResponse AddOrUpdateItemList(ItemListModel itemList)
        {
            return post(new AddOrUpdateItemListRequest(itemList));
        }

        /// <summary>
        /// The next free item list code, or null when the call fails.
        /// </summary>
        public string GetItemListCode()
        {
            return post(new GetItemListCodeRequest())?.ItemListCode;
        }

        /// <summary>
        /// The server's answer with the lines of the items whose price changed; when the call
        /// fails, an answer with Result false and no line.
        /// </summary>
        public GetItemListPriceResponse GetItemListPrice(DateTime from, DateTime to, bool onlyExist, long? priceGroupId, bool? weighedItems, long[] excludedDepartments)
        {
            return post(new GetItemListPriceRequest(from, to, onlyExist, priceGroupId, weighedItems, excludedDepartments))
                ?? new GetItemListPriceResponse { ItemListLineModels = Array.Empty<ItemListLineModel>() };
        }

        /// <summary>
        /// The server's answer with the new list; when the call fails, an answer with Result
        /// false and no list.
        /// </summary>
        public CreateItemListFromDocResponse CreateItemListFromDoc(long[] itemIds, string user, string documentCode)
        {
            return post(new CreateItemListFromDocRequest(itemIds, user, documentCode)) ?? new CreateItemListFromDocResponse();
        }

        #endregion ItemLists
    }
}
