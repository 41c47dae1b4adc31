using Newtonsoft.Json;

namespace JSignalRCommon.Helpers
{
    public static class JSonHelpers
    {
        public static string MessageSerialize(object message)
        {
            return JsonConvert.SerializeObject(message);
        }

        /// <summary>
        /// Gives default(T) when the text is not JSON of T, e.g. a plain command such as
        /// "GetDeviceStatus".
        /// </summary>
        public static T MessageDeSerialize<T>(string message)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(message);
            }
            catch (JsonException)
            {
                return default(T);
            }
            catch (System.ArgumentNullException)
            {
                return default(T);
            }
        }
    }
}
