namespace Common.Model.Internal
{
    /// <summary>
    /// A named amount: one column of a chart or one line of a grouped total.
    /// </summary>
    public class KeyDouble
    {
        public string Display { get; set; }

        public double Value { get; set; }
    }
}
