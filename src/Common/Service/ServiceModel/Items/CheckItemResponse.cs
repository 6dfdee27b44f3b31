namespace Common.Service.ServiceModel.Items
{
    public class CheckItemResponse : ResponseBase
    {
        /// <summary>
        /// 0 when the item may be stored; otherwise the code of the server's message.
        /// </summary>
        public int MsgCode { get; set; }

        /// <summary>
        /// The values the server's message is filled with.
        /// </summary>
        public string[] Parameters { get; set; }
    }
}
