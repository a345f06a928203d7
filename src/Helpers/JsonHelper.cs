/*
 * Wraps Newtonsoft.Json so that serialization, deserialization and validity checks report failure
 * through return values (an empty string, the default value, or false) instead of throwing.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QUARENEX.Mobiles.Helpers
{
    public class JsonHelper
    {
        public static string Serialize(object obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj);
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        public static T Deserialize<T>(string dataAsJson)
        {
            try
            {
                T result = JsonConvert.DeserializeObject<T>(dataAsJson);

                return result;
            }
            catch (Exception)
            {
            }
            // Reached on any parse or conversion failure. It returns null for reference types and
            // zero for numbers, so a failure can't be told apart from JSON that decodes to the
            // default.
            return default(T);
        }

        /// <summary>
        /// strInput must not be null, since Trim runs outside the try. Only a top-level object or
        /// array counts: "42" is well-formed JSON but returns false at the bracket check, while
        /// text that passes that check still has to parse.
        /// </summary>
        public static bool IsValidJson(string strInput)
        {
            strInput = strInput.Trim();
            if ((strInput.StartsWith("{") && strInput.EndsWith("}")) || //For object
                (strInput.StartsWith("[") && strInput.EndsWith("]"))) //For array
            {
                try
                {
                    var obj = JToken.Parse(strInput);
                    return true;
                }
                catch (JsonReaderException)
                {
                    //Exception in parsing json
                    return false;
                }
                catch (Exception) //some other exception
                {
                    return false;
                }
            }
            return false;
        }
    }
}
