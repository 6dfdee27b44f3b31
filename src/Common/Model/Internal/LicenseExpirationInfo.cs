namespace Common.Model.Internal
{
    /// <summary>
    /// What the server says about the licence when it warns of its expiry on the event stream.
    /// </summary>
    public class LicenseExpirationInfo
    {
        public bool Unlimited { get; set; }

        public bool IsExpired { get; set; }

        /// <summary>
        /// Days left until the expiry date, when the server knows it.
        /// </summary>
        public int? ExpirationBetweenDays { get; set; }
    }
}
