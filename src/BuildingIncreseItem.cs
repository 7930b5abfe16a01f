/*
 * Builds one row of a building's stats. Create clones a template object as a child of the given
 * parent, and Init writes a caption, an icon and a value, plus an optional change value. The type
 * argument picks the unit suffix: 0 adds the seconds text only for the icon-2 sprite, 1 adds a
 * per-unit-of-seconds suffix from GlobalConfig, and 2 adds a per-second suffix. Any other type
 * leaves both value labels untouched.
 */
using UnityEngine;

public class BuildingIncreseItem : MonoBehaviour
{
	#region GUI component

        public UILabel increaseLabel;
        public UISprite increaseSprite;
        public UILabel increaseNum;
        public UILabel incINum;
	#endregion

	public static BuildingIncreseItem Create(GameObject obj, GameObject parent, string label, string sprite, string num, string incNum = null, UIAtlas atlas = null, int type = 0)
	{
		GameObject target = NGUITools.AddChild (parent, obj);
		BuildingIncreseItem control = target.GetComponent<BuildingIncreseItem> ();

		control.Init (label, sprite, num, incNum, atlas, type);
		return control;
	}

	//init gui button,etc
        void Init(string label, string sprite, string num, string incNum, UIAtlas atlas, int type)
	{
		increaseLabel.text = label;
		// Without an atlas, the sprite keeps the atlas already set on the template.
		if(atlas != null)
		{
			increaseSprite.atlas = atlas;
		}

		// When no change value is passed, incINum keeps whatever text the template carries.
		if(incNum != null)
		{
                    // incNum must be an integer string or int.Parse throws. Positive values get a
                    // leading plus, while zero and negative values are shown as they are, so 5
                    // becomes +5 and -10 stays -10.
                    if (int.Parse(incNum) > 0)
                    {
                        if (type == 0)
                        {
                            if (sprite == "icon-2")
                            {
                                incINum.text = "+" + incNum + LanguageManager.GetInstance().GetText("seconds");
                            }
                            else
                            {
                                incINum.text = "+" + incNum;
                            }
                        }
                        else if (type == 1)
                        {
                            incINum.text = "+" + incNum + "/" + GlobalConfig.GetInstance().workerEnergyAddUnit + LanguageManager.GetInstance().GetText("seconds");
                        }
                        else if (type == 2)
                        {
                            incINum.text = "+" + incNum + "/" + LanguageManager.GetInstance().GetText("time_second");
                        }

                    }
                    else
                    {
                        if (type == 0)
                        {
                            if (sprite == "icon-2")
                            {
                                incINum.text = incNum + LanguageManager.GetInstance().GetText("seconds");
                            }
                            else
                            {
                                incINum.text = incNum;
                            }
                        }
                        else if (type == 1)
                        {
                            incINum.text = incNum + "/" + GlobalConfig.GetInstance().workerEnergyAddUnit + LanguageManager.GetInstance().GetText("seconds");
                        }
                        else if (type == 2)
                        {
                            incINum.text = incNum + "/" + LanguageManager.GetInstance().GetText("time_second");
                        }
                    }
		}

		increaseSprite.spriteName = sprite;
		// The sprite is first sized to its native pixels and then scaled, so every icon shows at
		// 60 percent of its native size whatever atlas it comes from.
		increaseSprite.MakePixelPerfect ();
		increaseSprite.transform.localScale = Vector3.one * 0.6f;

        // The same suffix rules as for incNum apply, but the main value never gets a plus sign.
        // With type 1 and num 3, the label reads 3/ followed by workerEnergyAddUnit and the
        // seconds text.
        if (type == 0)
        {
            if (sprite == "icon-2")
            {
                increaseNum.text = num + LanguageManager.GetInstance().GetText("seconds");
            }
            else
            {
                increaseNum.text = num;
            }
        }
        else if (type == 1)
        {
            increaseNum.text = num + "/" + GlobalConfig.GetInstance().workerEnergyAddUnit + LanguageManager.GetInstance().GetText("seconds");
        }
        else if(type==2)
        {
            increaseNum.text =num + "/" +LanguageManager.GetInstance().GetText("time_second");
        }
	}
}
