namespace Common.Model
{
    /// <summary>
    /// One slave server a record is mapped to.
    /// </summary>
    public class ServerMapModel
    {
        public long ServerID { get; set; }
    }
}
