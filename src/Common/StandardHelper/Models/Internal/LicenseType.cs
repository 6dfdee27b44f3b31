namespace StandardHelper.Models.Internal
{
    /// <summary>
    /// The tier of a licence: the base client alone, or with the back office (customers,
    /// suppliers, management, imports).
    /// </summary>
    public enum LicenseType
    {
        Standard = 0,
        Backend,
    }
}
