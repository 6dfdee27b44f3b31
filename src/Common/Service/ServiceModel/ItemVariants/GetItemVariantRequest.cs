using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemVariants
{
    /// <summary>
    /// Asks for the variant with this key, with its lines.
    /// </summary>
    public class GetItemVariantRequest : IReturn<GetItemVariantResponse>
    {
        public GetItemVariantRequest(long id)
        {
            Id = id;
        }

        public long Id { get; set; }
    }
}
