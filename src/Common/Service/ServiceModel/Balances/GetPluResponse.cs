/*
 * Answer to GetPluRequest: the scale's PLU entries, priced for the requested price group.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Balances
{
    public class GetPluResponse : ResponseBase
    {
        public PluModel[] PluModels { get; set; }
    }
}
