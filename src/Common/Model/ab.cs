namespace Common.Model
{
    /// <summary>
    /// A key and its text, for the items of a combo box (value path "ID", display path "Testo").
    /// </summary>
    public class ab<TKey, TText>
    {
        public ab(TKey id, TText testo)
        {
            ID = id;
            Testo = testo;
        }

        public TKey ID { get; set; }

        public TText Testo { get; set; }
    }
}
