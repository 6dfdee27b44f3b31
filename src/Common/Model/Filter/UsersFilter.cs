using Common.Enum;

namespace Common.Model.Filter
{
    /// <summary>
    /// A null or empty field does not filter.
    /// </summary>
    public class UsersFilter : GenericFilter
    {
        public UsersFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        public string Username { get; set; }

        public UserLevel? UserLevel { get; set; }

        public string Name { get; set; }

        public string Surname { get; set; }
    }
}
