using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.SellPromo.Request;
using Common.Service.ServiceModel.SellPromo.Response;
using System;

namespace Client.Services
{
    public partial class Service
    {
        #region SellPromo

        /// <summary>
        /// The promotions that match the filter (one page of them when the filter carries one),
        /// or null when the call fails.
        /// </summary>
        public GetSellPromoResponse GetSellPromos(SellPromoFilter filter)
        {
            return post(new GetSellPromosRequest(filter));
        }

        /// <summary>
        /// How many promotions match the filter; 0 when the call fails.
        /// </summary>
        public int GetSellPromosCount(SellPromoFilter filter)
        {
            return post(new GetSellPromosCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteSellPromos(SellPromoModel[] sellPromos)
        {
            return post(new DeleteSellPromosRequest(sellPromos)) != null;
        }

        /// <summary>
        /// Stores the promotion; an answer whose Result is false when the call fails.
        /// </summary>
        public AddOrUpdateSellPromoResponse AddOrUpdateSellPromo(SellPromoModel sellPromo)
        {
            return post(new AddOrUpdateSellPromoRequest(sellPromo)) ?? new AddOrUpdateSellPromoResponse();
        }

        /// <summary>
        /// The next promotion code, or null when the call fails.
        /// </summary>
        public string TakeSellPromoCode()
        {
            return post(new TakeSellPromoCodeRequest())?.SellPromoCode;
        }

        #endregion SellPromo
    }
}
