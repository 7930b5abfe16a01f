using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The game's JSON value: an object, an array or a scalar, held as a Newtonsoft JToken.
/// Reads never throw: a missing key or index gives a null value (IsNull true), whose typed
/// getters return 0, false or an empty string, so chains like json.Get("a").Get(0).GetInt() are
/// safe. A value made with new JsonValue() is null until the first Add turns it into an object
/// (Add(key, value)) or an array (Add(value)).
/// The JsonConverter lets Newtonsoft read and write a JsonValue (config tables load as one).
/// </summary>
[JsonConverter(typeof(JsonValue.Converter))]
public class JsonValue
{
    private JToken token_;

    public JsonValue()
    {
    }

    public JsonValue(JToken token)
    {
        token_ = token;
    }

    /// <summary>The JToken inside (null for an empty value).</summary>
    public JToken Token
    {
        get { return token_; }
    }

    public static JsonValue Object()
    {
        return new JsonValue(new JObject());
    }

    public static JsonValue Array()
    {
        return new JsonValue(new JArray());
    }

    /// <summary>Parses JSON text; text that is empty or not JSON gives a null value.</summary>
    public static JsonValue Parse(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return new JsonValue();
        }
        try
        {
            // Date-like strings stay strings.
            using (JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(text)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                JToken token = JToken.ReadFrom(reader);
                while (reader.Read())
                {
                    if (reader.TokenType != JsonToken.Comment)
                    {
                        return new JsonValue();
                    }
                }
                return new JsonValue(token);
            }
        }
        catch (JsonException)
        {
            return new JsonValue();
        }
    }

    public static bool IsNull(JsonValue value)
    {
        return value == null || value.IsNull();
    }

    public bool IsNull()
    {
        return token_ == null || token_.Type == JTokenType.Null || token_.Type == JTokenType.Undefined;
    }

    public bool IsArray()
    {
        return token_ is JArray;
    }

    public JsonValue Get(string key)
    {
        JObject obj = token_ as JObject;
        JToken child;
        if (obj != null && key != null && obj.TryGetValue(key, out child))
        {
            return new JsonValue(child);
        }
        return new JsonValue();
    }

    public JsonValue Get(int index)
    {
        JArray array = token_ as JArray;
        if (array != null && index >= 0 && index < array.Count)
        {
            return new JsonValue(array[index]);
        }
        return new JsonValue();
    }

    public JsonValue this[string key]
    {
        get { return Get(key); }
    }

    public bool HasKey(string key)
    {
        JObject obj = token_ as JObject;
        return obj != null && key != null && obj.ContainsKey(key);
    }

    public bool ContainsKey(string key)
    {
        return HasKey(key);
    }

    /// <summary>Element count of an array or key count of an object; 0 for anything else.</summary>
    public int GetLength()
    {
        JContainer container = token_ as JContainer;
        return container == null ? 0 : container.Count;
    }

    public string[] GetKeys()
    {
        JObject obj = token_ as JObject;
        if (obj == null)
        {
            return new string[0];
        }
        List<string> keys = new List<string>();
        foreach (JProperty property in obj.Properties())
        {
            keys.Add(property.Name);
        }
        return keys.ToArray();
    }

    /// <summary>Sets key to value (a repeated key keeps the last value). An array has no keys and
    /// stays as it is: a batch of commands (SocketDelayManager) goes through SocketManager's field
    /// filter as one.</summary>
    public void Add(string key, object value)
    {
        if (token_ is JArray)
        {
            return;
        }
        JObject obj = token_ as JObject;
        if (obj == null)
        {
            obj = new JObject();
            Become(obj);
        }
        obj[key] = ToToken(value);
    }

    /// <summary>Appends value to the array.</summary>
    public void Add(object value)
    {
        JArray array = token_ as JArray;
        if (array == null)
        {
            array = new JArray();
            Become(array);
        }
        array.Add(ToToken(value));
    }

    public int GetInt()
    {
        return (int)GetLong();
    }

    public long GetLong()
    {
        JValue value = token_ as JValue;
        if (value == null || value.Value == null)
        {
            return 0;
        }
        switch (value.Type)
        {
            case JTokenType.Integer:
                return Convert.ToInt64(value.Value, CultureInfo.InvariantCulture);
            case JTokenType.Float:
                return (long)Convert.ToDouble(value.Value, CultureInfo.InvariantCulture);
            case JTokenType.Boolean:
                return (bool)value.Value ? 1 : 0;
            default:
                return (long)ParseNumber(GetString());
        }
    }

    public float GetFloat()
    {
        return (float)GetDouble();
    }

    public double GetDouble()
    {
        JValue value = token_ as JValue;
        if (value == null || value.Value == null)
        {
            return 0;
        }
        switch (value.Type)
        {
            case JTokenType.Integer:
            case JTokenType.Float:
                return Convert.ToDouble(value.Value, CultureInfo.InvariantCulture);
            case JTokenType.Boolean:
                return (bool)value.Value ? 1 : 0;
            default:
                return ParseNumber(GetString());
        }
    }

    public bool GetBoolean()
    {
        JValue value = token_ as JValue;
        if (value == null || value.Value == null)
        {
            return false;
        }
        if (value.Type == JTokenType.Boolean)
        {
            return (bool)value.Value;
        }
        if (value.Type == JTokenType.String)
        {
            string text = ((string)value.Value).Trim();
            return text.Equals("true", StringComparison.OrdinalIgnoreCase) || ParseNumber(text) != 0;
        }
        return GetDouble() != 0;
    }

    /// <summary>A string as it is, a number or boolean as its JSON text, an object or array as
    /// JSON text; a null value gives an empty string.</summary>
    public string GetString()
    {
        if (IsNull())
        {
            return string.Empty;
        }
        JValue value = token_ as JValue;
        if (value != null && value.Type == JTokenType.String)
        {
            return (string)value.Value;
        }
        return token_.ToString(Formatting.None);
    }

    /// <summary>Same text as GetString: a string scalar gives the raw string, an object or array
    /// its JSON text.</summary>
    public override string ToString()
    {
        return GetString();
    }

    /// <summary>JSON text of the value ("null" for a null value).</summary>
    public string ToJson()
    {
        return token_ == null ? "null" : token_.ToString(Formatting.None);
    }

    private void Become(JToken container)
    {
        if (token_ != null && token_.Parent != null)
        {
            token_.Replace(container);
        }
        token_ = container;
    }

    private static JToken ToToken(object value)
    {
        JsonValue json = value as JsonValue;
        if (json != null)
        {
            if (json.token_ == null)
            {
                // Kept in place so a later Add on json fills this very slot.
                json.token_ = JValue.CreateNull();
            }
            return json.token_;
        }
        if (value == null)
        {
            return JValue.CreateNull();
        }
        if (value is Enum)
        {
            return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }
        JToken token = value as JToken;
        return token ?? JToken.FromObject(value);
    }

    private static double ParseNumber(string text)
    {
        double result;
        if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        return 0;
    }

    private class Converter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(JsonValue).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Date-like strings below this point stay strings.
            reader.DateParseHandling = DateParseHandling.None;
            return new JsonValue(JToken.ReadFrom(reader));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JToken token = ((JsonValue)value).token_;
            if (token == null)
            {
                writer.WriteNull();
            }
            else
            {
                token.WriteTo(writer);
            }
        }
    }
}
