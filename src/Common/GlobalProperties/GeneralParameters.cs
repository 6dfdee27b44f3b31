using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common.Enum;

namespace Common.GlobalProperties
{
    /// <summary>
    /// Parameters every page shares.
    /// </summary>
    public class GeneralParameters
    {
        private static readonly Lazy<GeneralParameters> _instance = new Lazy<GeneralParameters>(() => new GeneralParameters());

        private GeneralParameters()
        {
            // One entry per document kind: the kind's own name, the first declared for its value
            // (the names after it are aliases).
            DocumentTypeShortNames = typeof(DocumentType).GetFields(BindingFlags.Public | BindingFlags.Static)
                .GroupBy(f => (DocumentType)f.GetValue(null))
                .ToDictionary(g => g.Key, g => g.First().Name);
        }

        public static GeneralParameters Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// The name each document kind is sent under in a filter's key/value criteria.
        /// </summary>
        public IReadOnlyDictionary<DocumentType, string> DocumentTypeShortNames { get; }
    }
}
