using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SoltaVo.Windows.Framework.Unity
{
    /// <summary>
    /// JSON text to Newtonsoft objects; malformed text throws, empty text gives null.
    /// </summary>
    public class JsonHelper
    {
        public static JObject DeserializeJson2Jobjcet(string json)
        {
            return JsonConvert.DeserializeObject<JObject>(json);
        }

        public static JArray DeserializeJson2JArray(string json)
        {
            return JsonConvert.DeserializeObject<JArray>(json);
        }
    }
}
