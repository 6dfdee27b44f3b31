using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Vats;

namespace Client.Services
{
    public partial class Service
    {
        #region Vats

        /// <summary>
        /// The VAT rates that match the filter (one page of them when the filter carries one),
        /// or null when the call fails.
        /// </summary>
        public VatModel[] GetVats(VatFilter filter)
        {
            return post(new GetVatsRequest(filter))?.Vats;
        }

        /// <summary>
        /// Every VAT rate, or null when the call fails.
        /// </summary>
        public VatModel[] GetVats()
        {
            return GetVats(new VatFilter());
        }

        /// <summary>
        /// How many VAT rates match the filter; 0 when the call fails.
        /// </summary>
        public int GetVatsCount(VatFilter filter)
        {
            return post(new GetVatsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteVats(VatModel[] vats)
        {
            return post(new DeleteVatsRequest(vats)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public VatModel AddOrUpdateVat(VatModel vat)
        {
            return post(new AddOrUpdateVatRequest(vat))?.Vat;
        }

        #endregion Vats
    }
}
