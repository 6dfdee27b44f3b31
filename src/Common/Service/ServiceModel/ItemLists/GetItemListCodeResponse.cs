/*
 * Carries the next free item list code, given as a string.
 */
namespace Common.Service.ServiceModel.ItemLists
{
    public class GetItemListCodeResponse : ResponseBase
    {
        public string ItemListCode { get; set; }
    }
}
