/*
 * Opens the patient book. Create loads the panel prefab, places it under the UI anchor and runs
 * PatientMapInit, which sets the title and close button and then builds the pages. Configs are
 * sorted by unlock level, split into pages of 21 items each, and their page count is passed to the
 * PageView for its icons. When a PatientInfo was given, the matching entry is clicked so its info
 * opens at once.
 */
using UnityEngine;
using System.Collections.Generic;
public class PatientMapController : MonoBehaviour
{
    public const string OBJ_PATH = "GuiPrefab/Panel_PatientMap";

    const int COUNT_PER_PAGE = 21;

    public UILabel title;

    public GameObject btn_x;

    public UIGrid pageParentGrid;  //次页grid
    public GameObject pageGridPre;     //次页grid预设
    public GameObject PhotoiItem;     //Item预设

    public PageView pageView;   //左右滑动容器

    List<PatientMapItem> mPatientMapItemList = new List<PatientMapItem>();
    List<PatientConfig> configs;

    PatientInfo mPatientInfo;

    // 创建面板
    public static PatientMapController Create(PatientInfo patientInfo = null)
    {

        Object PhotoiGo = Resources.Load(OBJ_PATH);
        GameObject go = Object.Instantiate(PhotoiGo) as GameObject;

        NGUIUtility.SetParent(go, UIManager.GetInstance().GetUIAnchor());

        PatientMapController ret = go.GetComponent<PatientMapController>();

        ret.mPatientInfo = patientInfo;

        ret.PatientMapInit();

        return ret;
    }


    //初始化
    public void PatientMapInit()
    {
        title.text = LanguageManager.GetInstance().GetText("patient_book");

        UIEventListener.Get(btn_x).onClick = OnGoBackPanelClick;
        transform.localPosition = new Vector3(0, 25, 0);

        GetPatientConfigs();
    }

    // 获取患者配置文件
    void GetPatientConfigs()
    {
        configs = PatientManager.GetInstance().GetPatienConfigs();
        configs.Sort((a, b) => a.unLockLevel - b.unLockLevel);
        // Rounds up: 45 configs give 2 full pages plus 3 left over, so 3 pages.
        int pageNum = configs.Count / COUNT_PER_PAGE;
        if (configs.Count % COUNT_PER_PAGE > 0)
        {
            pageNum += 1;
        }

        pageView.InitPageIcons(pageNum);

        GameObject[] gos = new GameObject[pageNum];


        for (int i = 0; i < pageNum; ++i)
        {
            gos[i] = NGUITools.AddChild(pageParentGrid.gameObject, pageGridPre);
        }
        pageParentGrid.repositionNow = true;

        for (int i = 0; i < configs.Count; ++i)
        {
            // Config i lands on page i / 21, so index 44 goes to the third page.
            GameObject obj = NGUITools.AddChild(gos[i / COUNT_PER_PAGE], PhotoiItem);
            obj.GetComponent<PatientMapItem>().InitData(configs[i]);
            mPatientMapItemList.Add(obj.GetComponent<PatientMapItem>());
        }

        for (int j = 0; j < pageNum; j++)
        {
            // Each page grid is laid out only after all its items have been added.
            gos[j].GetComponent<UIGrid>().repositionNow = true;
        }


        // 查看单个的时候，自动找到对谦患者并打开信息页
        if (mPatientInfo != null)
        {
            for (int i = 0; i < mPatientMapItemList.Count; i++)
            {
                if (mPatientInfo.config.id == mPatientMapItemList[i]._config.id)
                {
                    // The loop continues after a match, so every item with that id is clicked.
                    mPatientMapItemList[i].OnClick(null);
                }
            }
        }
    }

    void OnGoBackPanelClick(GameObject go)
    {
        var com = GetComponent<UIComponent>();
        com.End();
    }
}
