/*
 * Reply to GetItemVariantsCountRequest, giving how many variants match the filter.
 */
namespace Common.Service.ServiceModel.ItemVariants
{
    public class GetItemVariantsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
