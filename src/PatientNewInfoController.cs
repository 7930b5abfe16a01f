/*
 * Builds a popup describing a patient config: localized name and description, icons for required
 * buildings, and the first reward with a localized chance band. Create loads the prefab, parents
 * it under the UI anchor and calls Init. Clicking or starting a drag on the close zone ends the
 * window's UIComponent.
 */
using UnityEngine;
using System.Collections.Generic;
using QuavaNix;

public class PatientNewInfoController : MonoBehaviour
{
	private const string OBJ_PATH = "GuiPrefab/Panel_NewPatientInfo";
    public const string PATIENT_FAIL_ATLAS = "Atlas/GUI/PatientIcon/PatientIconAtlas";
    public GameObject title;
    public UILabel patientName;
    public UILabel content;
    public UISprite patientSprite;
    public UISprite rewardIcon;
    public GameObject closeZone;
    public UILabel needBuildingTip;
    public GameObject needBuilding;
    public UIGrid needBuildlingGrid;
    public UILabel tipLabel;
    public UILabel ObtainProbabilityLabel;
    public UISprite sprite;
    public GameObject getGo;

    List<QuavaNixObjType> buildingType = new List<QuavaNixObjType>();
    public static PatientNewInfoController Create(PatientConfig info)
    {
        GameObject go = GameObject.Instantiate(Resources.Load(OBJ_PATH)) as GameObject;
        NGUIUtility.SetParent(go, UIManager.GetInstance().GetUIAnchor());
        PatientNewInfoController controller = go.GetComponent<PatientNewInfoController>();
        controller.Init(info);
        return controller;
    }

    void Init(PatientConfig info)
    {
        needBuildingTip.text = LanguageManager.GetInstance().GetText("need_building_tip");
        needBuilding.GetComponentInChildren<UILabel>().text = LanguageManager.GetInstance().GetText("no_build_tip");
        patientName.text = info.name;
        content.text = LanguageManager.GetInstance().GetText("disease_desc_" + info.id);
        tipLabel.text = LanguageManager.GetInstance().GetText("cure_obtain_tip");
        // The patient icon sprite is named by the config id.
        patientSprite.spriteName = info.id.ToString();
        patientSprite.MakePixelPerfect();
        buildingType = QuavaNixUtility.CopyList(info.buildIds) ;
        // Starts at index 1, so the first building in the list gets no icon. Each clone of the
        // needBuilding template shows its label when the building is new, and switches to the gray
        // atlas when that building has not been built.
        for (int i = 1; i < buildingType.Count; i++)
        {
            GameObject child = GameObject.Instantiate(needBuilding, needBuildlingGrid.gameObject.transform) as GameObject;
            child.GetComponent<UISprite>().spriteName = ((int)buildingType[i]).ToString();
            child.GetComponentInChildren<UILabel>().gameObject.SetActive(BuildingManager.GetInstance().CheckBuildIsNew(buildingType[i]));
            if (!BuildingManager.GetInstance().CheckBuildHasBuild(buildingType[i]))
            {
                child.GetComponent<UISprite>().atlas = Resources.Load<UIAtlas>("Atlas/GUI/BuildingLittleIcon/BuildingLittleGrayIconAtlas");
            }
        }
        // The grid is laid out with the clones, then the template is hidden so only the clones
        // show.
        needBuildlingGrid.Reposition();
        needBuilding.SetActive(false);
        // Only the first reward item is shown. Its quality background is set only when an equip
        // config exists for the item type.
        if (info.rewardInfo.GetItems().Count > 0)
        {
            rewardIcon.spriteName = info.rewardInfo.GetItems()[0].GetIconName();
            EquipConfig equipInfo = EquipManager.GetEquipConfig((int)info.rewardInfo.GetItems()[0].type);
            if (equipInfo != null)
            {
                sprite.spriteName = "Floor-" + (int)equipInfo.Quiality;
            }
            rewardIcon.MakePixelPerfect();
            // Scales the icon while keeping its ratio: wide icons get width 48, others height 47.
            // Example: 96x64 gives ratio 1.5, so width 48 and height 32; 60x80 gives height 47 and
            // width round(35.25) = 35.
            float ratio = rewardIcon.width / (float)rewardIcon.height;
            if (rewardIcon.width > rewardIcon.height)
            {
                rewardIcon.width = 48;
                rewardIcon.height = Mathf.RoundToInt(48 / ratio);
            }
            else
            {
                rewardIcon.height = 47;
                rewardIcon.width = Mathf.RoundToInt(47 * ratio);
            }
            ObtainProbabilityLabel.text = GetObtainProbability(info.rewardRate);
        }
        else
        {
            // With no reward items, the get marker and the icon are hidden and the chance label
            // shows the none text.
            getGo.SetActive(false);
            rewardIcon.gameObject.SetActive(false);
            ObtainProbabilityLabel.text = LanguageManager.GetInstance().GetText("none_tip");
        }

        // Both click and drag start close, so any touch on the zone dismisses the popup.
        UIEventListener.Get(closeZone).onClick = OnClose;
        UIEventListener.Get(closeZone).onDragStart = OnClose;
    }

    void OnClose(GameObject go)
    {
        GetComponent<UIComponent>().End();
    }

    /// <summary>
    /// Bands the rate by two global thresholds: below the first is low, from the first to below the
    /// second is middle, and anything else is high. With thresholds 0.2 and 0.5, a rate of 0.3
    /// gives middle.
    /// </summary>
    string GetObtainProbability(float rate)
    {
        if(rate < GlobalConfig.GetInstance().getKnapsackRateNum[0])
        {
            return LanguageManager.GetInstance().GetText("low_probability");
        }
        else if(rate >= GlobalConfig.GetInstance().getKnapsackRateNum[0] && rate < GlobalConfig.GetInstance().getKnapsackRateNum[1])
        {
            return LanguageManager.GetInstance().GetText("middle_probability");
        }
        else
        {
            return LanguageManager.GetInstance().GetText("high_probability");
        }
    }
}
