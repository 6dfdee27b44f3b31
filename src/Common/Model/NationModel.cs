namespace Common.Model
{
    /// <summary>
    /// A nation: its code ("IT"...), which the records store, and its name in the user's language.
    /// </summary>
    public class NationModel : Models
    {
        public string Nation { get; set; }

        public string NationTranslate { get; set; }
    }
}
