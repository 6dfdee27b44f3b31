namespace Common.Model.Filter
{
    /// <summary>
    /// The filter of the server configuration request.
    /// </summary>
    public class ServerConfigFilter : GenericFilter
    {
        public ServerConfigFilter(bool isExport = false, bool fillServers = false)
            : base(isExport, fillServers)
        {
        }
    }
}
