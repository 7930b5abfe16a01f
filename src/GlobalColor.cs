/*
 * Maps item quality to UI colours. SetAttrColor paints a label by Quality enum value,
 * GetEquipColor returns a colour for integer quality levels, and two helpers return fixed grey and
 * green tones.
 */
using UnityEngine;

public static class GlobalColor
{
    /// <summary>
    /// All five attribute colours are opaque white, so SetAttrColor gives every listed quality the
    /// same colour.
    /// </summary>
    private static Color TextColor_D = new Color(1f, 1f, 1f, 1f);
    private static Color TextColor_C = new Color(1f, 1f, 1f, 1f);
    private static Color TextColor_B = new Color(1f, 1f, 1f, 1f);
    private static Color TextColor_A = new Color(1f, 1f, 1f, 1f);
    private static Color TextColor_S = new Color(1f, 1f, 1f, 1f);

    public static void SetAttrColor(UILabel lab, Quality quality)
    {
        switch (quality)
        {
            case Quality.D:
                lab.color = TextColor_D;
                break;
            case Quality.C:
                lab.color = TextColor_C;
                break;
            case Quality.B:
                lab.color = TextColor_B;
                break;
            case Quality.A:
                lab.color = TextColor_A;
                break;
            case Quality.S:
                lab.color = TextColor_S;
                break;
            // Any other Quality value leaves the label's existing colour unchanged.
            default:
                break;
        }
    }

	public static Color GetEquipColor(int quality) 
	{
		// Levels 1 through 5 have their own fixed colours. Level 0 and any value outside that
		// range, such as -1 or 6, fall back to white.
		if (quality == 0) 
        {
			return Color.white;
		}
		else if (quality == 1) 
        {
			return new Color (0.34901962f, 0.7764705882f, 0.03529411765f);
		}
        else if (quality == 2) 
        {
            return new Color (0.41960784313725493f, 0.654901960784314f, 0.9725490196078431f);
		}
        else if (quality == 3) 
        {
			return new Color (0.6980392156862745f, 0.27058823529411763f, 1);
		}
        else if (quality == 4) 
        {
			return new Color (1, 0.6470588235294118f, 0.08627450980392157f);
        }
        else if(quality == 5) 
        {
			return new Color (0.9764705882352941f, 0.33333333333333337f, 0.24705882352941178f);
		}

		return Color.white;
	}

	/// <summary>
	/// Each call builds a new Color from components in Unity's 0 to 1 range, with alpha defaulting
	/// to 1.
	/// </summary>
	public static Color GrayColor()
	{
		return new Color (0.44313725490196076f, 0.44313725490196076f, 0.44313725490196076f);
    }

    public static Color GreenColor()
    {
        return new Color(0.25098039215686274f, 0.611764705882353f, 0.023529411764705882f);
    }
}
