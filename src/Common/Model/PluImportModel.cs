using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A scale PLU read from the PLU import file, tied to its item by the item code.
    /// </summary>
    public class PluImportModel : Models
    {
        public string ItemCode { get; set; }

        public int BalanceGroup { get; set; }

        public int PLU { get; set; }

        public UMs ItemUm { get; set; }

        public bool VariablePrice { get; set; }

        public PluType PluType { get; set; }
    }
}
