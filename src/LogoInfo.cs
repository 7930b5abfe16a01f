/// <summary>
/// 社团Logo信息
/// </summary>
public class LogoInfo {
    /// <summary>
    /// Scale factors for drawing a logo; miniSize is the default LogoItemController.Init uses when
    /// no scale is given.
    /// </summary>
    public const float normalSize = 1f;
    public const float miniSize = 0.6f;
    /// <summary>
    /// 图标
    /// </summary>
    public int sign = 1;
    /// <summary>
    /// 形状
    /// </summary>
    public int shape = 1;
    /// <summary>
    /// 颜色
    /// </summary>
    public int color = 1;

    public LogoInfo() { }

    public LogoInfo(JsonValue json) {
        Refresh(json);
    }

    /// <summary>
    /// Only keys that are present and non-null overwrite a field, so a partial JSON keeps earlier
    /// values, and a fresh instance falls back to 1 for each.
    /// </summary>
    public void Refresh(JsonValue json) {
        if (!json.Get("sign").IsNull()) {
            sign = json.Get("sign").GetInt();
        }
        if (!json.Get("shape").IsNull()) {
            shape = json.Get("shape").GetInt();
        }
        if (!json.Get("color").IsNull()) {
            color = json.Get("color").GetInt();
        }
    }

    /// <summary>
    /// 从参数的中拷贝Logo信息
    /// </summary>
    /// <param name="info"></param>
    public void Copy(LogoInfo info) {
        sign = info.sign;
        shape = info.shape;
        color = info.color;
    }

    /// <summary>
    /// Writes the same three keys Refresh reads, so this output can be passed back to Refresh or
    /// the JSON constructor.
    /// </summary>
    public JsonValue ToJson() {
        JsonValue data = new JsonValue();
        data.Add("sign", sign);
        data.Add("shape", shape);
        data.Add("color", color);
        return data;
    }
}
