/*
 * Static lookups that turn an item quality, given as a Quality value or its int, into a text
 * color, large and small background sprite names, or a floor sprite name, plus two threshold scans
 * that turn an attribute value into a quality. The int overloads do the work; the Quality
 * overloads cast and forward. Unmatched qualities fall back to white for the color, to the green
 * sprites for both backgrounds, and to the grey floor sprite.
 */
using UnityEngine;

public class HelpFunc
{
	/// <summary>
	/// Sprite names for the large equipment backgrounds, picked by GetEquipQualityBg.
	/// </summary>
	private const string green = "ZY-equipment-g";
	private const string blue = "ZY-equipment-b";
	private const string purple = "ZY-equipment-p";
	private const string orange = "ZY-equipment-O";
	private const string red = "ZY-equipment-r";

	/// <summary>
	/// Small-background sprite names, picked by GetEquipQualitySmallBg.
	/// </summary>
	private const string sGreen = "ZY-equipment-g1";
	private const string sBlue1 = "ZY-equipment-b1";
	private const string sPurple1 = "ZY-equipment-p1";
	private const string sOrange = "ZY-equipment-O1";
	private const string sRed = "ZY-equipment-r1";

    /// <summary>
    /// Floor sprite names, picked by GetEquipQualitySx; only this set has an entry for Grey.
    /// </summary>
    private const string sxGray = "Floor-0"; 
	private const string sxGreen = "Floor-1";
	private const string sxBlue1 = "Floor-2";
	private const string sxPurple1 = "Floor-3";
	private const string sxOrange = "Floor-4";
	private const string sxRed = "Floor-5";

    /// <summary>
    /// Gets the quality color.
    /// </summary>
    /// <returns>The quality color.</returns>
    /// <param name="quality">Quality.</param>
    public static Color GetQualityColor(int quality)
    {
		// Named grey but pure white; returned for Grey and for any value other than D, C, B, A or
		// S.
		Color grey = new Color(1f, 1f, 1f, 1);//灰色
		Color green = new Color(89f / 255f, 198f / 255f, 9f / 255f, 1);//绿色
		Color blue = new Color(101f / 255f, 167f / 255f, 248f / 255f, 1);//蓝色
		Color purple = new Color(178f / 255f, 69f / 255f, 1f, 1);//紫色
		Color orange = new Color(255f / 255f, 165f / 255f, 22f / 255f, 1);//橙色
		Color red = new Color(249f / 255f, 85f / 255f, 63f / 255f, 1);//红色
        switch (quality)
        {
			case (int) Quality.D: return green;
			case (int) Quality.C: return blue;
			case (int) Quality.B: return purple;
			case (int) Quality.A: return orange;
			case (int) Quality.S: return red;
			default: return grey;
        }
    }

	public static Color GetQualityColor(Quality quality)
	{
		return GetQualityColor((int)quality);
	}

    public static Color GetQualityColor(int[] colorArr, int attValue)
    {
		// The bounds are scanned in order and the first one that attValue does not exceed picks
		// quality i + 1; with bounds {10, 20, 30} and value 15, 15 > 10 but 15 <= 20, so i = 1 and
		// the result is GetQualityColor(2).
		for (int i = 0; i < colorArr.Length; ++i)
		{
			if (attValue <= colorArr[i])
			{
				return GetQualityColor(i + 1);
			}
		}
        // A value above every bound, or an empty array, gives pure red instead of a quality color.
        return new Color(1f, 0, 0, 1);
    }

	public static Quality GetQuality(int[] colorArr, int attValue)
    {
		for (int i = 0; i < colorArr.Length; ++i)
		{
			if (attValue <= colorArr[i])
			{
				// Same scan as the color overload; bounds {10, 20, 30} and value 15 give
				// (Quality)2.
				return (Quality)(i + 1);
			}
		}
        // Above every bound the result is Quality.A, unlike the color overload, which returns pure
        // red.
        return Quality.A;
    }
    /// <summary>
    /// 获取装备大图背景
    /// </summary>
    /// <param name="quality">Quality.</param>
    public static string GetEquipQualityBg(int quality)
    {
		if (quality == (int)Quality.D) { return green; }
		if (quality == (int)Quality.C) { return blue; }
		if (quality == (int)Quality.B) { return purple; }
		if (quality == (int)Quality.A) { return orange; }
		if (quality == (int)Quality.S) { return red; }
		// Any unmatched value, Grey included, gets the green background.
		return green;

    }
	public static string GetEquipQualityBg(Quality quality)
	{
		return GetEquipQualityBg((int)quality);
	}

	public static string GetEquipQualitySmallBg(int quality)
	{
		if (quality == (int)Quality.D) { return sGreen; }
		if (quality == (int)Quality.C) { return sBlue1; }
		if (quality == (int)Quality.B) { return sPurple1; }
		if (quality == (int)Quality.A) { return sOrange; }
		if (quality == (int)Quality.S) { return sRed; }
		// Unmatched values fall back to the small green background, as in GetEquipQualityBg.
		return sGreen;
	}
	public static string GetEquipQualitySmallBg(Quality quality)
	{
		return GetEquipQualitySmallBg((int)quality);
	}

    /// <summary>
    /// Unlike the backgrounds, this one maps Grey and any unknown value to the grey floor.
    /// </summary>
    public static string GetEquipQualitySx(int quality)
    {
        if (quality == (int)Quality.Grey) { return sxGray; }
        if (quality == (int)Quality.D) { return sxGreen; }
        if (quality == (int)Quality.C) { return sxBlue1; }
        if (quality == (int)Quality.B) { return sxPurple1; }
        if (quality == (int)Quality.A) { return sxOrange; }
        if (quality == (int)Quality.S) { return sxRed; }
        return sxGray;
    }

    public static string GetEquipQualitySx(Quality quality)
    {
        return GetEquipQualitySx((int)quality);
    }
}
