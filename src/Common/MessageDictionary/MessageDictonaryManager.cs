using System;

namespace Common.MessageDictionary
{
    /// <summary>
    /// The one dictionary of the server's messages the client shows; the pages make sure it exists
    /// before they build their grids.
    /// </summary>
    public class MessageDictonaryManager
    {
        private static readonly Lazy<MessageDictonaryManager> _instance = new Lazy<MessageDictonaryManager>(() => new MessageDictonaryManager());

        private MessageDictonaryManager()
        {
        }

        public static MessageDictonaryManager Instance()
        {
            return _instance.Value;
        }
    }
}
