namespace Common.Model
{
    public class ServerSlaveModel : Models
    {
        public string Name { get; set; }
    }
}
