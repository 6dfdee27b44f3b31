using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks for the brands the items use whose names contain the text (all of them for an empty text).
    /// </summary>
    public class GetBrandsRequest : IReturn<GetBrandsResponse>
    {
        public GetBrandsRequest(string brand)
        {
            Brand = brand;
        }

        public string Brand { get; set; }
    }
}
