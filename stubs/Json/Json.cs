// Replacement for the TinyJson helpers (JSONWriter.ToJson, FromJson<T>) that the installer
// compiled in: it hands the work on to the framework's JavaScriptSerializer, so the exe needs no
// dll to read JSON (a copy with no core beside it reads Ver.json before it can resolve any).
using System.Web.Script.Serialization;

namespace Quaretix.Installer.Extensions
{
    internal static class JSONWriter
    {
        public static string ToJson(this object item)
        {
            return new JavaScriptSerializer().Serialize(item);
        }
    }

    internal static class JSONParser
    {
        public static T FromJson<T>(this string json)
        {
            return new JavaScriptSerializer().Deserialize<T>(json);
        }
    }
}
