using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Nations
{
    /// <summary>
    /// Asks for the places (city, province, nation) of a postal code.
    /// </summary>
    public class GetCapsRequest : IReturn<GetCapsResponse>
    {
        public GetCapsRequest(CapTableFilter filter)
        {
            Filter = filter;
        }

        public CapTableFilter Filter { get; set; }
    }
}
