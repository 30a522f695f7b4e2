/*
 * Converts colon-separated keys into JSONPath, then reads, replaces or adds values in a Newtonsoft
 * JObject parsed from JSON text. Errors from parsing and lookup are rewrapped as
 * ConfigurationException, with "JObject" shown as "Json Object" in the message. Update returns
 * compact text and Add returns indented text. Both accept an already-parsed object, so callers can
 * apply several changes to one tree.
 */
namespace PelvoNia.Configuration;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
public static class JsonObject
{
    public static JObject Deserialize(string jsonContent)
    {
        // Empty text throws the namespace's ArgumentNullException, which the try blocks below
        // rewrap as ConfigurationException.
        if (string.IsNullOrEmpty(jsonContent))
        {
            throw new ArgumentNullException("The Json content cannot be null or empty");
        }
        return JsonConvert.DeserializeObject<JObject>(jsonContent);
    }
    internal static string ConstructKey(string key)
    {
        // For example, "a:b" gives "$.a.b", "..a" or "::a" gives "$.a", and ".", "$" or "*" gives
        // the root "$".
        var modifiedKey = "$." + key.Replace(':', '.');
        if (key == "." || key == "$" || key == "*")
        {
            modifiedKey = "$";
        }
        else if (key.StartsWith("..") || key.StartsWith("::"))
        {
            modifiedKey = key.Replace("..", "$.").Replace("::", "$.").Replace(":", ".");
        }
        return modifiedKey;
    }

    internal static T? GetJObject<T>(string key, string Jsoncontent)
    {
        T? value = default;
        try
        {
            var jObject = JsonObject.Deserialize(Jsoncontent);
            var modifiedKey = ConstructKey(key);
            if (string.IsNullOrEmpty(key))
            {
                throw new ConfigurationException("The key cannot be Empty or null");
            }
            // errorWhenNoMatch is true, so a missing path throws rather than returning null.
            var jtoken = jObject?.SelectToken(modifiedKey, true);
            if (jtoken != null)
            {
                value = jtoken.ToObject<T>();
            }
        }
        catch (Exception ex)
        {
            // Missing-path errors, recognized by their message text, turn into default, and every
            // other error is rethrown as ConfigurationException.
            if (ex.Message.Contains("does not exist"))
            {
                return default;
            }
            throw new ConfigurationException(ex.Message.Replace("JObject", "Json Object"));
        }
        return value;

    }

    internal static string? UpdateJson<T>(string key, T? value, JObject? parentObject, string jsonContent)
    {
        try
        {
            parentObject = parentObject ?? JsonObject.Deserialize(jsonContent);
            var modifiedKey = ConstructKey(key);
            var jToken = parentObject?.SelectToken(modifiedKey, true);
            if (jToken == null)
            {
                throw new Exception("the json node with the key : " + key + " can not be found");
            }
            // The value is serialized to a token, which takes the place of the matched node in its
            // parent.
            var token = JToken.FromObject(value!);
            jToken.Replace(token);
        }
        catch (Exception ex)
        {
            throw new ConfigurationException(ex.Message.Replace("JObject", "Json Object"));
        }
        return parentObject?.ToString(Newtonsoft.Json.Formatting.None);
    }

    internal static string? AddJson<T>(string key, T? value, JObject? parentObject, string jSonContent)
    {
        try
        {
            if (parentObject == null)
            {
                parentObject = JsonObject.Deserialize(jSonContent);
            }
            // Only top-level names are checked, and the key is used verbatim, without going
            // through ConstructKey.
            if (parentObject.ContainsKey(key))
            {
                throw new ConfigurationException("The propery name (Key) already exist in the Json Object'");
            }
            var token = JToken.FromObject(value!);
            parentObject.Add(key, token);
        }
        catch (Exception ex)
        {
            throw new ConfigurationException(ex.Message.Replace("JObject", "Json Object"));
        }
        return parentObject.ToString(Newtonsoft.Json.Formatting.Indented);


    }

}
