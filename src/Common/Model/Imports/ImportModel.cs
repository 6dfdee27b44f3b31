using System;
using Common.Enum;

namespace Common.Model.Imports
{
    /// <summary>
    /// A row of the import buffer: what an import (a file, a terminal, the mobile app) left for
    /// the user to check before it is taken into the records. The kinds of row derive from it.
    /// </summary>
    public class ImportModel : Models
    {
        public ImportType ImportType { get; set; }

        public ImportState ImportState { get; set; }

        /// <summary>
        /// When the row entered the buffer.
        /// </summary>
        public DateTime? DateImport { get; set; }

        /// <summary>
        /// How many times taking the row in failed; ErrorMessage holds the last reason.
        /// </summary>
        public int ErrorCount { get; set; }

        public string ErrorMessage { get; set; }
    }
}
