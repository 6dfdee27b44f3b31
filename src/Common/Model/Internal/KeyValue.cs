namespace Common.Model.Internal
{
    /// <summary>
    /// One entry of a combo filled from an enum: the text shown and the member's integer value.
    /// </summary>
    public class KeyValue
    {
        public string Display { get; set; }

        public int Value { get; set; }
    }
}
