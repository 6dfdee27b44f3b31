using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.PaymentTypes;

namespace Client.Services
{
    public partial class Service
    {
        #region PaymentTypes

        /// <summary>
        /// The records that match the filter, or null when the call fails.
        /// </summary>
        public PaymentTypesModel[] GetPaymentTypes(PaymentTypeFilter filter)
        {
            return post(new GetPaymentTypesRequest(filter))?.PaymentTypes;
        }

        /// <summary>
        /// How many records match the filter; 0 when the call fails.
        /// </summary>
        public int GetPaymentTypesCount(PaymentTypeFilter filter)
        {
            return post(new GetPaymentTypesCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeletePaymentType(PaymentTypesModel[] paymentTypes)
        {
            return post(new DeletePaymentTypeRequest(paymentTypes)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public PaymentTypesModel AddOrUpdatePaymentType(PaymentTypesModel model)
        {
            return post(new AddOrUpdatePaymentTypeRequest(model))?.PaymentTypeModel;
        }

        /// <summary>
        /// The server's answer with the payment type of the ID, or null when the call fails.
        /// </summary>
        public GetPaymentTypeResponse GetPaymentType(long id)
        {
            return post(new GetPaymentTypeRequest(id));
        }

        #endregion PaymentTypes
    }
}
