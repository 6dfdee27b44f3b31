using System;
using System.Reflection;
using Common.Enum;
using StandardHelper.MessageDictionary._LR_Message;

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

        /// <summary>
        /// The text of the server's message code: the LR_Message text named like the code's
        /// MessageCode member, filled with parameters (or followed by them when it has no
        /// placeholders); the code itself when the dictionary has no text for it.
        /// </summary>
        public string GetMessage(int messageCode, string[] parameters = null)
        {
            string name = System.Enum.GetName(typeof(MessageCode), messageCode);
            string text = name == null ? null : typeof(LR_Message).GetProperty(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as string;
            text = text ?? messageCode.ToString();

            if (parameters == null || parameters.Length == 0)
                return text;

            return text.Contains("{0") ? string.Format(text, parameters) : text + " (" + string.Join(", ", parameters) + ")";
        }

        /// <summary>
        /// The callers' other name for GetMessage.
        /// </summary>
        public string GetServerMsg(int messageCode, string[] parameters)
        {
            return GetMessage(messageCode, parameters);
        }
    }
}
