using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A numeration: a series of codes made of a prefix, a counter and a suffix. The counter
    /// starts at Start and goes up by Step; CurrValue is the number last taken.
    /// </summary>
    public class NumerationsModel : Models
    {
        public NumerationType NumerationType { get; set; }

        /// <summary>
        /// The series' kind as the list shows it.
        /// </summary>
        public string _NumerationTypeLocal
        {
            get { return NumerationType.ToString(); }
        }

        public string Name { get; set; }

        public string Prefix { get; set; }

        public string Suffix { get; set; }

        public int Start { get; set; }

        public int Step { get; set; }

        public int CurrValue { get; set; }

        /// <summary>
        /// Set when the user typed CurrValue, so the server takes it as the counter's value.
        /// </summary>
        public bool _SetCurrentVaue { get; set; }

        /// <summary>
        /// The default series of its kind.
        /// </summary>
        public bool SetDefault { get; set; }

        /// <summary>
        /// A series of the till's cash transactions.
        /// </summary>
        public bool CashOperation { get; set; }

        public bool Closed { get; set; }

        /// <summary>
        /// The series as a chooser shows it: its prefix and suffix around the counter's place.
        /// </summary>
        public string PrefixSuffix
        {
            get { return $"{Prefix}...{Suffix}"; }
        }

        /// <summary>
        /// The code of the number last taken: the prefix, the counter and the suffix.
        /// </summary>
        public string GetNumerationCode()
        {
            return $"{Prefix}{CurrValue}{Suffix}";
        }
    }
}
