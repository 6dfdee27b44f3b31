namespace Common.Service.ServiceModel.Items
{
    public class GetBrandsResponse : ResponseBase
    {
        public string[] Brands { get; set; }
    }
}
