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
        /// The LR_Message text named name (for example the text of "True"); name itself when the
        /// dictionary has none.
        /// </summary>
        public string GetMessage(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            return typeof(LR_Message).GetProperty(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as string ?? name;
        }

        /// <summary>
        /// The callers' other name for GetMessage.
        /// </summary>
        public string GetServerMsg(int messageCode, string[] parameters)
        {
            return GetMessage(messageCode, parameters);
        }

        /// <summary>
        /// GetMessage for the code as the server's answers carry it.
        /// </summary>
        public string GetMessage(MessageCode messageCode, string[] parameters = null)
        {
            return GetMessage((int)messageCode, parameters);
        }

        /// <summary>
        /// GetServerMsg for the code as the server's answers carry it.
        /// </summary>
        public string GetServerMsg(MessageCode messageCode, string[] parameters)
        {
            return GetMessage((int)messageCode, parameters);
        }

        /// <summary>
        /// The text of a member of the Common.Enum enum named enumName, given by its name or its
        /// number: the LR_Message text named like the member (filled with parameters as
        /// GetMessage does), else the member's name; value itself when the enum has no such member.
        /// </summary>
        public string GetNameFromEnumValue(string enumName, string value, string[] parameters = null)
        {
            Type enumType = typeof(MessageCode).Assembly.GetType(typeof(MessageCode).Namespace + "." + enumName);
            if (enumType == null || !enumType.IsEnum || value == null)
                return value;
            if (!System.Enum.TryParse(enumType, value, out object member) || !System.Enum.IsDefined(enumType, member))
                return value;

            string name = System.Enum.GetName(enumType, member);
            string text = typeof(LR_Message).GetProperty(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as string ?? name;
            if (parameters == null || parameters.Length == 0)
                return text;
            return text.Contains("{0") ? string.Format(text, parameters) : text + " (" + string.Join(", ", parameters) + ")";
        }
    }
}
