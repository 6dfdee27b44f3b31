namespace Common.Model.Filter
{
    /// <summary>
    /// One criterion of a GenericFilter in its key/value form: the key of the field and the
    /// value, as text, it must match.
    /// </summary>
    public class GenericFilterGroup
    {
        public string Filter { get; set; }

        public string Value { get; set; }
    }
}
