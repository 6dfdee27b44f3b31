using ServiceStack;

namespace Common.Service.ServiceModel.ItemLists
{
    /// <summary>
    /// Asks for the next free item list code.
    /// </summary>
    public class GetItemListCodeRequest : IReturn<GetItemListCodeResponse>
    {
    }
}
