using ServiceStack;
using StandardHelper.Helper;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks for the items that carry the PLU on the scale given, priced in the price group when
    /// one is given.
    /// </summary>
    public class GetItemPluRequest : IReturn<GetItemPluResponse>
    {
        public GetItemPluRequest(ParseCodePluModel parseCodePlu, long? priceGroupId = null)
        {
            ParseCodePlu = parseCodePlu;
            PriceGroupId = priceGroupId;
        }

        public ParseCodePluModel ParseCodePlu { get; set; }

        public long? PriceGroupId { get; set; }
    }
}
