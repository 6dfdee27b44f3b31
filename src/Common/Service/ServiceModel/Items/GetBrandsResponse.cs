/*
 * Reply to GetBrandsRequest, holding the brand models whose names contain the text.
 */
namespace Common.Service.ServiceModel.Items
{
    public class GetBrandsResponse : ResponseBase
    {
        public Common.Model.BrandModel[] Brands { get; set; }
    }
}
