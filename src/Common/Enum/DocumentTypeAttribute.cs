using System;

namespace Common.Enum
{
    /// <summary>
    /// Marks a document kind with the numeration series its codes are taken from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DocumentTypeAttribute : Attribute
    {
        public DocumentTypeAttribute(NumerationType numerationType)
        {
            NumerationType = numerationType;
        }

        public NumerationType NumerationType { get; }
    }
}
