/*
 * Carries the places (city, province, nation) found for the postal code asked for.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Nations
{
    public class GetCapsResponse : ResponseBase
    {
        public CapTableModel[] Caps { get; set; }
    }
}
