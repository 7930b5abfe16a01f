/*
 * Wraps JsonValue with reads that fall back to a caller's default, text conversion, parsing and
 * list copies. The int, float and boolean getters share IsMissing, so a missing key, JSON null or
 * a blank string all yield the default, while GetString uses only the null check. The Copy methods
 * append to the caller's collection without clearing it, and a null json adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Newtonsoft.Json;

/// <summary>
/// Helpers around JsonValue: reads with defaults, parse and serialise, list copies.
/// </summary>
public class JsonUtility
{
    public static bool IsNull(JsonValue json)
    {
        return JsonValue.IsNull(json);
    }

    /// <summary>True when json has no usable value under key (missing, null or an empty string).</summary>
    private static bool IsMissing(JsonValue json, string key)
    {
        if (IsNull(json))
        {
            return true;
        }
        JsonValue value = json.Get(key);
        // Blank strings count as missing, so for {"lv":" "} GetInt(json, "lv", 5) gives 5 rather
        // than 0.
        return value.IsNull() || (value.Token.Type == Newtonsoft.Json.Linq.JTokenType.String && value.GetString().Trim().Length == 0);
    }

    public static int GetInt(JsonValue json, string key, int defaultValue)
    {
        return IsMissing(json, key) ? defaultValue : json.Get(key).GetInt();
    }

    public static float GetFloat(JsonValue json, string key, float defaultValue)
    {
        return IsMissing(json, key) ? defaultValue : json.Get(key).GetFloat();
    }

    public static string GetString(JsonValue json, string key, string defaultValue)
    {
        // A blank string is returned as it is here: {"n":""} with default "x" gives "", not "x".
        return IsNull(json) || json.Get(key).IsNull() ? defaultValue : json.Get(key).GetString();
    }

    public static bool GetBoolean(JsonValue json, string key, bool defaultValue)
    {
        return IsMissing(json, key) ? defaultValue : json.Get(key).GetBoolean();
    }

    /// <summary>JSON text of json.</summary>
    public static string ToString(JsonValue json)
    {
        // A JsonValue with no token also gives "null" through ToJson, so both kinds of empty print
        // alike.
        return json == null ? "null" : json.ToJson();
    }

    /// <summary>JSON text with every non-ASCII character written as \uXXXX, safe inside a
    /// JavaScript string.</summary>
    public static string ToStringForJS(JsonValue json)
    {
        if (json == null || json.Token == null)
        {
            return "null";
        }
        return JsonConvert.SerializeObject(json.Token, new JsonSerializerSettings
        {
            StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
        });
    }

    /// <summary>Parses JSON text; empty or bad text gives a null JsonValue.</summary>
    public static JsonValue ToObject(string text)
    {
        return JsonValue.Parse(text);
    }

    /// <summary>Parses JSON text made by ToStringForJS (or any JSON text).</summary>
    public static JsonValue ToObjectFromJS(string text)
    {
        return JsonValue.Parse(text);
    }

    public static void CopyJsonToIntList(JsonValue json, List<int> list)
    {
        for (int i = 0; json != null && i < json.GetLength(); i++)
        {
            list.Add(json.Get(i).GetInt());
        }
    }

    public static void CopyJsonToFloatList(JsonValue json, List<float> list)
    {
        for (int i = 0; json != null && i < json.GetLength(); i++)
        {
            list.Add(json.Get(i).GetFloat());
        }
    }

    public static void CopyJsonToIntSet(JsonValue json, HashSet<int> set)
    {
        for (int i = 0; json != null && i < json.GetLength(); i++)
        {
            set.Add(json.Get(i).GetInt());
        }
    }

    public static void CopyJsonToStringList(JsonValue json, List<string> list)
    {
        for (int i = 0; json != null && i < json.GetLength(); i++)
        {
            list.Add(json.Get(i).GetString());
        }
    }

    public static JsonValue CreateJsonByStrList(List<string> list)
    {
        // Starting from Array means an empty list yields [] rather than a null value.
        JsonValue json = JsonValue.Array();
        for (int i = 0; i < list.Count; i++)
        {
            json.Add(list[i]);
        }
        return json;
    }

    /// <summary>Turns JavaScript escapes (\n, \t, \", \\, \uXXXX, \xXX ...) into the characters
    /// they stand for.</summary>
    public static string UnEscapeJavascriptString(string text)
    {
        // Text without a backslash, and null or empty text, comes back unchanged.
        if (string.IsNullOrEmpty(text) || text.IndexOf('\\') < 0)
        {
            return text;
        }
        StringBuilder sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            // A backslash that ends the text has nothing to escape and is kept.
            if (c != '\\' || i + 1 >= text.Length)
            {
                sb.Append(c);
                continue;
            }
            char next = text[++i];
            int code;
            switch (next)
            {
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'v': sb.Append('\v'); break;
                case '0': sb.Append('\0'); break;
                case 'u':
                case 'x':
                    int digits = next == 'u' ? 4 : 2;
                    if (i + digits < text.Length
                        && int.TryParse(text.Substring(i + 1, digits), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                    {
                        sb.Append((char)code);
                        i += digits;
                    }
                    else
                    {
                        // Too few or non-hex digits drop the backslash and keep the letter; the
                        // digits that follow are copied as plain characters.
                        sb.Append(next);
                    }
                    break;
                // Any other escaped character, such as \" or \\, stands for itself.
                default: sb.Append(next); break;
            }
        }
        return sb.ToString();
    }
}
