using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.PaymentMethods;

namespace Client.Services
{
    public partial class Service
    {
        #region PaymentMethods

        /// <summary>
        /// The records that match the filter, or null when the call fails.
        /// </summary>
        public PaymentMethodsModel[] GetPaymentMethods(PaymentMethodsFilter filter)
        {
            return post(new GetPaymentMethodsRequest(filter))?.PaymentMethods;
        }

        /// <summary>
        /// How many records match the filter; 0 when the call fails.
        /// </summary>
        public int GetPaymentMethodsCount(PaymentMethodsFilter filter)
        {
            return post(new GetPaymentMethodsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeletePaymentMethods(params PaymentMethodsModel[] paymentMethods)
        {
            return post(new DeletePaymentMethodsRequest(paymentMethods)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public PaymentMethodsModel AddOrUpdatePaymentMethod(PaymentMethodsModel model)
        {
            return post(new AddOrUpdatePaymentMethodRequest(model))?.PaymentMethodModel;
        }

        /// <summary>
        /// The server's answer with the payment method of the ID, or null when the call fails.
        /// </summary>
        public GetPaymentMethodResponse GetPaymentMethod(long id)
        {
            return post(new GetPaymentMethodRequest(id));
        }

        #endregion PaymentMethods
    }
}
