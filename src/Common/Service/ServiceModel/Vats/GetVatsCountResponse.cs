/*
 * Reply to GetVatsCountRequest; Count holds the number of matching VAT rates.
 */
namespace Common.Service.ServiceModel.Vats
{
    public class GetVatsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
