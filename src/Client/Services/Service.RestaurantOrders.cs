using System;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel;
using Common.Service.ServiceModel.Restaurant.Request;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Client.Services
{
    public partial class Service
    {
        #region RestaurantOrders

        /// <summary>
        /// Adds a table during the service (a hall too when hallId is null). When the call fails
        /// the answer has Result false and the reason in Ex; a refusal of the server comes back as
        /// the server sent it.
        /// </summary>
        public AddRestaurantTableOnTheFlyResponse AddRestaurantTableOnTheFly(long? hallId, string table, int seats, bool onlyThisService, string username)
        {
            return postWithReason(new AddRestaurantTableOnTheFlyRequest(hallId, table, seats, onlyThisService, username),
                ex => new AddRestaurantTableOnTheFlyResponse { Result = false, Ex = ex });
        }

        /// <summary>
        /// The server's answer with the table's open order, or null when the call fails.
        /// </summary>
        public OpenRestaurantTableOrderResponse OpenRestaurantTableOrder(long tableId, int? covers, string username)
        {
            return post(new OpenRestaurantTableOrderRequest(tableId, covers, username));
        }

        /// <summary>
        /// The server's answer, or null when the call fails.
        /// </summary>
        public MergeRestaurantTablesResponse MergeRestaurantTables(long[] tableIds, RestaurantTableModel mergedTable)
        {
            return post(new MergeRestaurantTablesRequest(tableIds, mergedTable));
        }

        /// <summary>
        /// The server's answer, or null when the call fails.
        /// </summary>
        public ResetRestaurantHallLayoutResponse ResetRestaurantHallLayout(long hallId)
        {
            return post(new ResetRestaurantHallLayoutRequest(hallId));
        }

        /// <summary>
        /// The collected shares of the order, or null when the call fails.
        /// </summary>
        public RestaurantOrderPaymentModel[] GetRestaurantOrderPayments(RestaurantOrderPaymentsFilter filter)
        {
            return post(new GetRestaurantOrderPaymentsRequest(filter))?.RestaurantOrderPayments;
        }

        /// <summary>
        /// The server's answer, or null when the call fails.
        /// </summary>
        public SplitPaymentResponse SplitPayment(SplitPaymentRequest request)
        {
            return post(request);
        }

        /// <summary>
        /// The server's answer with the order as stored. When the call fails the answer has Result
        /// false and the reason in Ex; a refusal of the server comes back as the server sent it.
        /// </summary>
        public SyncRestaurantOrderLinesResponse SyncRestaurantOrderLines(SyncRestaurantOrderLinesRequest request)
        {
            return postWithReason(request, ex => new SyncRestaurantOrderLinesResponse { Result = false, Ex = ex });
        }

        /// <summary>
        /// Closes the order with the rest as a discount. When the call fails the answer has Result
        /// false and the reason in Ex; a refusal of the server comes back as the server sent it.
        /// </summary>
        public CloseRestaurantOrderResponse CloseRestaurantOrder(long orderId, double discount, string username)
        {
            return postWithReason(new CloseRestaurantOrderRequest(orderId, discount, username),
                ex => new CloseRestaurantOrderResponse { Result = false, Ex = ex });
        }

        /// <summary>
        /// Posts the request and returns the server's answer as it came, also when it says the
        /// request was not carried out; when the post throws or no answer comes, the answer that
        /// failed builds from the reason.
        /// </summary>
        private TResponse postWithReason<TResponse>(IReturn<TResponse> request, Func<Exception, TResponse> failed) where TResponse : ResponseBase
        {
            return send(request, out Exception error) ?? failed(error ?? new InvalidOperationException("The server sent no answer."));
        }

        #endregion RestaurantOrders
    }
}
