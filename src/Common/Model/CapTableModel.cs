namespace Common.Model
{
    /// <summary>
    /// A place of a postal code: the city, its province and its nation's code.
    /// </summary>
    public class CapTableModel : Models
    {
        public string CAP { get; set; }

        public string City { get; set; }

        public string Province { get; set; }

        public string Nation { get; set; }
    }
}
