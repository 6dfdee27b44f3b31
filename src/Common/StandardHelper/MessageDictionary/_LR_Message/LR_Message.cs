namespace StandardHelper.MessageDictionary._LR_Message
{
    /// <summary>
    /// The messages the client shows, one member per name the code uses: plain English made from
    /// the names, with the {0}... placeholders that string.Format fills.
    /// </summary>
    public static class LR_Message
    {
        public static string LicenseExpired => "License expired";
        public static string LicenseExpiredBetween => "License expired between {0}";
        public static string LicenseNotFound => "License not found";
    }
}
