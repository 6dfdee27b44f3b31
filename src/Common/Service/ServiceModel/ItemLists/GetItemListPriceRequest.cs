using Common.Model;
using ServiceStack;
using System;

namespace Common.Service.ServiceModel.ItemLists
{
    /// <summary>
    /// Asks for the lines of the items whose price changed between from and to in the price group: only the items in stock when onlyExist, weighed or not weighed ones when weighedItems is set, leaving out the departments given.
    /// </summary>
    public class GetItemListPriceRequest : IReturn<GetItemListPriceResponse>
    {
        public GetItemListPriceRequest(DateTime from, DateTime to, bool onlyExist, long? priceGroupId, bool? weighedItems, long[] excludedDepartments)
        {
            From = from;
            To = to;
            OnlyExist = onlyExist;
            PriceGroupId = priceGroupId;
            WeighedItems = weighedItems;
            ExcludedDepartments = excludedDepartments;
        }

        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public bool OnlyExist { get; set; }

        public long? PriceGroupId { get; set; }

        public bool? WeighedItems { get; set; }

        public long[] ExcludedDepartments { get; set; }
    }
}
