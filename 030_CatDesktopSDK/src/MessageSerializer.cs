/*
 * Turns messages into JSON that carries a $type name on every object, and back again. Before
 * Json.NET builds anything from incoming JSON, every $type in it is checked against an allowed set
 * of types.
 */
using System;
using System.Linq;
using Cat.Sync.SQLite.SDK.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cat.Desktop.SDK;

public static class MessageSerializer
{
    /// <summary>
    /// TypeNameHandling.All is what lets a BaseMessage target come back as its concrete class, so
    /// Deserialize has to screen the $type values first.
    /// </summary>
    public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
                                                             {
                                                                     TypeNameHandling = TypeNameHandling.All
                                                             };

    public static string Serialize(BaseMessage message)
    {
        return JsonConvert.SerializeObject(message, Settings);
    }

    public static BaseMessage? Deserialize(string json)
    {
        // Whitespace-only or scalar JSON skips the screening, and malformed JSON makes
        // JToken.Parse throw.
        if (!string.IsNullOrWhiteSpace(json) && JToken.Parse(json) is JContainer container)
        {
            foreach (var property in container.DescendantsAndSelf().OfType<JProperty>())
            {
                if (property.Name == "$type" && !IsMessageType(Type.GetType(property.Value.ToString(), false)))
                {
                    throw new JsonSerializationException($"Type '{property.Value}' is not a message type.");
                }
            }
        }

        return JsonConvert.DeserializeObject<BaseMessage>(json, Settings);
    }

    private static bool IsMessageType(Type? type)
    {
        if (type == null)
        {
            return false;
        }
        if (type.IsArray)
        {
            return IsMessageType(type.GetElementType());
        }
        if (type.IsGenericType && type.Namespace == "System.Collections.Generic")
        {
            // Example: List<SQLiteBatchResponse.CatalogModel> passes because its argument lives in
            // an allowed assembly, while Dictionary<string, object> fails on object.
            return type.GetGenericArguments().All(a => a.IsPrimitive || a == typeof(string) || IsMessageType(a));
        }
        return type.Assembly == typeof(BaseMessage).Assembly || type.Assembly == typeof(SQLiteBatchResponse).Assembly;
    }
}
