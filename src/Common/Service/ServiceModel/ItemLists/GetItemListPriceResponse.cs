/*
 * Carries the list lines for the items whose price changed in the range.
 */
using Common.Model;
using System;

namespace Common.Service.ServiceModel.ItemLists
{
    public class GetItemListPriceResponse : ResponseBase
    {
        public ItemListLineModel[] ItemListLineModels { get; set; }
    }
}
