/*
 * Extension that converts a value to TDotNetType. A JSON.NET JObject or other JToken is
 * deserialized with ToObject.
 */
using Newtonsoft.Json.Linq;

namespace DORTALIX
{
    public static class JsonUtility
    {
        public static TDotNetType JObjectOrDotNetConversion<TDotNetType>(this object value) where TDotNetType : class
        {
            var jObject = value as JObject;
            if (jObject != null)
            {
                return jObject.ToObject<TDotNetType>();
            }

            var jToken = value as JToken;
            if (jToken != null)
            {
                return jToken.ToObject<TDotNetType>();
            }

            // Any other value is cast with 'as', which gives null when the type does not match or
            // the value is null.
            return value as TDotNetType;
        }
    }
}
