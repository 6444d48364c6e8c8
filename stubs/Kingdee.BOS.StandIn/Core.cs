// Stand-in for the management-center platform's core types (context, service base, ids, logging,
// resources, JSON and serialization helpers). Written only from what the facade services call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Kingdee.BOS.DataCenterInfo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Kingdee.BOS
{
    public class Context
    {
        public enum DataBaseCategory { Normal = 0, Test = 1 }

        public string DBId { get; set; }
        public string DataCenterNumber { get; set; }
        public string DataCenterName { get; set; }
        public string TenantId { get; set; }
        public DatabaseType DatabaseType { get; set; }
        public CultureInfo UserLocale { get; set; }
    }

    public class KDException : Exception
    {
        public KDException(string code, string message) : base(message)
        {
            Code = code;
        }

        public string Code { get; private set; }
    }

    public static class ObjectId
    {
        public static string New14BitId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 14);
        }
    }

    public static class Serializer
    {
        public static T DeserializeFromXml<T>(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}

namespace Kingdee.BOS.Resource
{
    public enum SubSystemType { BOS, App }

    public static class ResManager
    {
        /// <summary>
        /// This stub returns the text as given and ignores the id and subsystem, unlike the
        /// platform, which looks the id up in its localized resources.
        /// </summary>
        public static string LoadKDString(string text, string id, SubSystemType subSystem)
        {
            return text;
        }
    }
}

namespace Kingdee.BOS.Log
{
    public static class Logger
    {
        public static void Info(string group, string message) { Write("INFO", group, message, null); }

        public static void Debug(string group, string message) { Write("DEBUG", group, message, null); }

        public static void Error(string group, string message, Exception ex) { Write("ERROR", group, message, ex); }

        private static void Write(string level, string group, string message, Exception ex)
        {
            Console.Error.WriteLine("{0} [{1}] {2}{3}", level, group, message, ex == null ? "" : ": " + ex.Message);
        }
    }
}

namespace Kingdee.BOS.ServiceFacade.KDServiceFx
{
    public class KDServiceContext
    {
        public List<KeyValuePair<int, string>> Progress { get; } = new List<KeyValuePair<int, string>>();
    }

    public class KDBaseService
    {
        public KDBaseService(KDServiceContext context)
        {
            KDContext = context;
        }

        public KDServiceContext KDContext { get; private set; }

        public void UpdateExecuteProgress(int percent, string text)
        {
            KDContext.Progress.Add(new KeyValuePair<int, string>(percent, text));
        }
    }
}

namespace Kingdee.BOS.Util
{
    public static class KDObjectConverter
    {
        public static string SerializeObject(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    public static class ObjectUtils
    {
        public static bool IsNullOrEmptyOrWhiteSpace(string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }
    }

    public static class StringExtensions
    {
        public static bool EqualsIgnoreCase(this string text, string other)
        {
            return string.Equals(text, other, StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class CultureInfoUtils
    {
        public static void SetCurrentLanguage(Context ctx)
        {
            if (ctx != null && ctx.UserLocale != null)
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = ctx.UserLocale;
            }
        }
    }
}

namespace Kingdee.BOS.JSON
{
    public class JSONObject : Dictionary<string, object>
    {
        public static JSONObject Parse(string json)
        {
            return (JSONObject)Plain(JObject.Parse(json));
        }

        internal static object Plain(JToken token)
        {
            if (token is JObject obj)
            {
                JSONObject result = new JSONObject();
                foreach (JProperty p in obj.Properties())
                {
                    result[p.Name] = Plain(p.Value);
                }
                return result;
            }
            if (token is JArray array)
            {
                JSONArray result = new JSONArray();
                result.AddRange(array.Select(Plain));
                return result;
            }
            return ((JValue)token).Value;
        }

        public string ToJSONString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class JSONArray : List<object>
    {
        public static JSONArray Parse(string json)
        {
            return (JSONArray)JSONObject.Plain(JArray.Parse(json));
        }

        public string ToJSONString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
