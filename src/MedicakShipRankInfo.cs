namespace SmileUtil
{
    /// <summary>
    /// One society in the medical ship world ranking, from server JSON.
    /// </summary>
    public class MedicakShipRankInfo
    {
        public string name { get; private set; }
        public int score { get; private set; }
        public int rankDelta { get; private set; } //名次变化
        public int sign { get; private set; }
        public int shape { get; private set; }
        public int color { get; private set; }
        /// <summary>
        /// Cups won, one entry per cup from gold to copper, each with a "num"; null when none is sent.
        /// </summary>
        public JsonValue prizeInfo { get; private set; }

        public void Init(JsonValue json)
        {
            name = json.Get("name").GetString();
            score = json.Get("score").GetInt();
            rankDelta = json.Get("rankDelta").GetInt();
            LogoInfo logo = new LogoInfo(json.Get("logoInfo"));
            sign = logo.sign;
            shape = logo.shape;
            color = logo.color;
            prizeInfo = json.Get("prizeInfo").IsNull() ? null : json.Get("prizeInfo");
        }

        /// <summary>
        /// The best cup held: 1 gold, 2 silver, 3 copper, 0 none.
        /// </summary>
        public int GetPriSpi()
        {
            if (prizeInfo == null)
            {
                return 0;
            }
            for (int i = 0; i < prizeInfo.GetLength(); i++)
            {
                if (prizeInfo.Get(i).Get("num").GetInt() > 0)
                {
                    return i + 1;
                }
            }
            return 0;
        }
    }
}
