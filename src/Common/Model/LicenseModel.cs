using System;
using StandardHelper.Models.Internal;

namespace Common.Model
{
    /// <summary>
    /// The licence the server sends inside the login token. The client refuses a missing licence,
    /// and a licence that is not unlimited and has no expiry date or an expiry date in the past.
    /// </summary>
    public class LicenseModel
    {
        public bool IsUnlimited { get; set; }

        public DateTime? Expiration { get; set; }

        public DateTime? Registration { get; set; }

        public bool CanMobile { get; set; }

        public bool RetailEnabled { get; set; }

        public bool RestaurantEnabled { get; set; }

        public int MaxCash { get; set; }

        public int MaxWaiterDevices { get; set; }

        public int MaxKitchenDevices { get; set; }

        public int MaxTableDevices { get; set; }

        public int MaxTotemDevices { get; set; }

        public LicenseType LicenseType { get; set; }

        /// <summary>
        /// True when the licence includes the back office (customers, suppliers, management, imports).
        /// </summary>
        public bool HasBackend()
        {
            return LicenseType == LicenseType.Backend;
        }

        public bool HasRetail()
        {
            return RetailEnabled;
        }

        public bool HasRestaurant()
        {
            return RestaurantEnabled;
        }
    }
}
