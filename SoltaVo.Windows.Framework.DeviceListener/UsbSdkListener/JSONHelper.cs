/*
 * Converts between objects and JSON text with DataContractJsonSerializer over a UTF-8
 * MemoryStream, and writes any exception to the console instead of throwing it.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Text;
using System.IO;

namespace SoltaVo.Windows.Framework.DeviceListener.UsbSdkListener
{
    /// <summary>
    /// A helper for constructing and normalizing JSONObject.
    /// </summary>
    public class JSONHelper
    {
        /// <summary>
        /// Returns default(T), which is null for reference types, when the text is not valid JSON
        /// for T. It does the same for a null string, since GetBytes throws on null inside the try.
        /// </summary>
        public static T parse<T>(string jsonString)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                    return (T)serializer.ReadObject(ms);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return default(T);
            }
        }

        /// <summary>
        /// Returns an empty string on any failure, including a null argument, whose GetType call
        /// throws inside the try.
        /// </summary>
        public static string stringify(object jsonObject)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(jsonObject.GetType());
                    serializer.WriteObject(ms, jsonObject);
                    return System.Text.Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return string.Empty;
            }
        }
    }
}
