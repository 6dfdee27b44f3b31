using System.Collections.Generic;
using StandardHelper.Enum;

namespace Common.GlobalProperties
{
    /// <summary>
    /// The till's settings: the peripherals' values as text and the cash register it acts as.
    /// </summary>
    public class GlobalPropertyCash
    {
        private static readonly GlobalPropertyCash _instance = new GlobalPropertyCash();

        public static GlobalPropertyCash Instance()
        {
            return _instance;
        }

        public Dictionary<CashSetting, string> CashSettings { get; } = new Dictionary<CashSetting, string>();

        public long CashID { get; set; }
    }
}
