/*
 * Wraps Newtonsoft.Json so that serializing and deserializing share one date converter that writes
 * and reads DateTime as yyyy-MM-dd, which drops time of day on output; the output is indented.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DrameTro.OQ.GSP
{
    /// <summary>
    /// JSON操作辅助类
    /// </summary>
    public class JsonHelper
    {
        /// <summary>
        /// 对象系列化为JSON字符串
        /// </summary>
        public static string SerializeObject2String(object value)
        {

            return JsonConvert.SerializeObject(value, Formatting.Indented, new JsonConverter[] { GetConverter() });
        }

        /// <summary>
        /// JSON字符串系列化为对象
        /// </summary>
        public static T Deserialize<T>(string jsonString)
        {
            return JsonConvert.DeserializeObject<T>(jsonString, new JsonConverter[] { GetConverter() });
        }

        /// <summary>
        /// A new converter is built on each call, so callers never share one instance.
        /// </summary>
        public static IsoDateTimeConverter GetConverter()
        {
            return new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd" };
        }
    }
}
