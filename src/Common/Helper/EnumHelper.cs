using System;
using System.Linq;
using System.Reflection;
using Common.Enum;

namespace Common.Helper
{
    /// <summary>
    /// Reads the attributes of the document line kinds and of the units of measure.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// The attribute of the line kind (whichever of its names carries it).
        /// </summary>
        public static UDocLineTypesAtt GetUDocLineTypesAtt(this DocumentLineType documentLineType)
        {
            return typeof(DocumentLineType).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => (DocumentLineType)f.GetValue(null) == documentLineType)
                .Select(f => f.GetCustomAttribute<UDocLineTypesAtt>())
                .FirstOrDefault(a => a != null) ?? new UDocLineTypesAtt(false);
        }

        /// <summary>
        /// The values of the line kinds that may stand in a document of this kind: those made for
        /// it and those made for every kind.
        /// </summary>
        public static int[] GetDocLineTypeFromDocType(DocumentType documentType)
        {
            return typeof(DocumentLineType).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => new { Value = (int)(DocumentLineType)f.GetValue(null), Attribute = f.GetCustomAttribute<UDocLineTypesAtt>() })
                .Where(w => w.Attribute != null && w.Value != (int)DocumentLineType.None
                    && (w.Attribute.DocumentTypes.Length == 0 || w.Attribute.DocumentTypes.Contains(documentType)))
                .Select(s => s.Value)
                .Distinct()
                .ToArray();
        }

        /// <summary>
        /// The attribute of the unit of measure (a unit without one is no weight).
        /// </summary>
        public static UMsAttribute GetUMsAttribute(this UMs um)
        {
            return typeof(UMs).GetField(System.Enum.GetName(typeof(UMs), um) ?? "")?.GetCustomAttribute<UMsAttribute>() ?? new UMsAttribute(false, false);
        }
    }
}
