using ServiceStack;
using StandardHelper.Helper;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks for the items that carry the PLU on the scale given.
    /// </summary>
    public class GetItemPluRequest : IReturn<GetItemPluResponse>
    {
        public GetItemPluRequest(ParseCodePluModel parseCodePlu)
        {
            ParseCodePlu = parseCodePlu;
        }

        public ParseCodePluModel ParseCodePlu { get; set; }
    }
}
