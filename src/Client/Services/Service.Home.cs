using System;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.CashBarrier;
using Common.Service.ServiceModel.Events;
using Common.Service.ServiceModel.Items;
using Common.Service.ServiceModel.PriceGroups;

namespace Client.Services
{
    public partial class Service
    {
        #region Home

        /// <summary>
        /// The events after the filter's last ID and the monitor's counters; null when the call
        /// fails.
        /// </summary>
        public GetEventsResponse GetEvents(EventsFilter filter)
        {
            return post(new GetEventsRequest(filter));
        }

        /// <summary>
        /// True when the server stored the event.
        /// </summary>
        public bool AddOrUpdateEvent(EventModel eventModel)
        {
            return post(new AddOrUpdateEventRequest(eventModel)) != null;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteEvents(long[] ids)
        {
            return post(new DeleteEventsRequest(ids)) != null;
        }

        /// <summary>
        /// Clears the variations archive up to the date; Result false when the call fails.
        /// </summary>
        public DeleteSendVariationsArchiveResponse DeleteSendVariationsArchive(DateTime upTo)
        {
            return post(new DeleteSendVariationsArchiveRequest(upTo)) ?? new DeleteSendVariationsArchiveResponse();
        }

        /// <summary>
        /// Imports the day's till sales again; Result false when the call fails.
        /// </summary>
        public ReImportDailySellResponse ReImportDailySell(DateTime date)
        {
            return post(new ReImportDailySellRequest(date)) ?? new ReImportDailySellResponse();
        }

        /// <summary>
        /// Closes the day; Result false when the call fails.
        /// </summary>
        public DailyClosingResponse DailyClosing()
        {
            return post(new DailyClosingRequest()) ?? new DailyClosingResponse();
        }

        /// <summary>
        /// One step of the send of the variations (see SendVariationsRequest), or null when the
        /// call fails.
        /// </summary>
        public SendVariationsResponse SendVariations(bool send, int skip, int take, bool sync, DateTime updateDate, long? itemListID)
        {
            return post(new SendVariationsRequest(send, skip, take, sync, updateDate, itemListID));
        }

        /// <summary>
        /// The items' stock as the request asks, or null when the call fails.
        /// </summary>
        public GetItemsStockResponse GetItemsStock(GetItemsStockRequest request)
        {
            return post(request);
        }

        /// <summary>
        /// The default price group's ID, or null when there is none or the call fails.
        /// </summary>
        public long? GetDefaultPriceGroup()
        {
            return post(new GetDefaultPriceGroupRequest())?.PriceGroupID;
        }

        #endregion Home
    }
}
