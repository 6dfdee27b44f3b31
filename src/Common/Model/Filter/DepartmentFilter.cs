namespace Common.Model.Filter
{
    public class DepartmentFilter : GenericFilter
    {
        public DepartmentFilter(string department = "", long? id = null, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            Department = department;
            ID = id;
        }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// Every department, not one page of them.
        /// </summary>
        public bool All { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public bool? EnabledTicket { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public bool? EnabledTicketDiscount { get; set; }
    }
}
