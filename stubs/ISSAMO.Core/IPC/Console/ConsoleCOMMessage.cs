// Replacement for the ISSAMO.Core library, which can't be had: only the members that SAMOScan calls.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ISSAMO.Core.IPC.Console
{
    /// <summary>
    /// One message of the console protocol, written as JSON on one line, for example
    /// {"Type":"Command","Sender":"Client","Action":"SelectDevice","Data":null}.
    /// </summary>
    public class ConsoleCOMMessage
    {
        public enum MessageType
        {
            Command,
            Success,
            Error
        }

        public ConsoleCOMMessage(MessageType type, string sender, string action, string data)
        {
            this.Type = type;
            this.Sender = sender;
            this.Action = action;
            this.Data = data;
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public MessageType Type { get; }

        public string Sender { get; }

        public string Action { get; }

        public string Data { get; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

        /// <summary>
        /// Returns null for a line that is not a message.
        /// </summary>
        public static ConsoleCOMMessage TryDeserialize(string data)
        {
            try
            {
                return JsonConvert.DeserializeObject<ConsoleCOMMessage>(data);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
