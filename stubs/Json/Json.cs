// Replacement for the TinyJson helpers (JSONWriter.ToJson, FromJson<T>) that the installer
// compiled in: it hands the work on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace Quaretix.Installer.Extensions
{
    internal static class JSONWriter
    {
        public static string ToJson(this object item)
        {
            return JsonConvert.SerializeObject(item);
        }
    }

    internal static class JSONParser
    {
        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
