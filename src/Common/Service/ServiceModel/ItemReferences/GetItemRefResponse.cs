/*
 * Carries the item found for the reference ID, together with that reference.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ItemReferences
{
    public class GetItemRefResponse : ResponseBase
    {
        public ItemReferenceModel ItemRefModel { get; set; }
    }
}
