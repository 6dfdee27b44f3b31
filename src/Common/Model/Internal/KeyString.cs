namespace Common.Model.Internal
{
    /// <summary>
    /// A text with a key, for the lists the user picks from.
    /// </summary>
    public class KeyString
    {
        public KeyString(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }

        public string Value { get; set; }
    }
}
