/*
 * Builds a debug panel from a prefab and binds each of its buttons to a handler that either sends
 * a server command or triggers a game action locally. Create instantiates the prefab under the UI
 * anchor and then calls Init, which wires the buttons and fills the garbage label. Every server
 * handler sends a SocketNetCommand with code 250 and a "module" field through SocketDelayManager,
 * and all of them share OnSuccess, which logs the reply and hands it to KnapsackManager. Local
 * handlers call managers such as PatientManager, ChallengeManager and QuavaNixUtility directly.
 * The id, num and patientId inputs supply numbers read with int.Parse.
 */
using System.Collections;
using QuavaNix;
using UnityEngine;

public class CheatAdd : MonoBehaviour
{
    /// <summary>
    /// Set by AddTy from the input fields on each click and not read anywhere else in this class.
    /// </summary>
    private int ID;
    private int NUM;
    public UIInput id;
    public UIInput num;

    public GameObject Add;

    public GameObject AddCoin;

    public GameObject AddMoney;

    public GameObject AddExp;

    public GameObject RefrshCache;
    public GameObject Simulation;
    public GameObject close;
    public GameObject login;
    public GameObject loginRe;
    public GameObject addGarbage;
    public GameObject summonDeath;
    public GameObject stopMatch;
    public UILabel garbageNum;
    public UILabel patientId;
    public GameObject addPatient;
    public GameObject addPatientPlus;
    public GameObject medicalShip;

    public GameObject challengeSuccess;

    public GameObject alienBtn;

    public GameObject callInspectorBtn;

    public GameObject addSpecialPatientMsgBtn;

    public GameObject addPromoteSuper;

    public GameObject tempWarehouseBtn;

    public GameObject resetToOldVersionBtn;

    /// <summary>
    /// The loaded prefab must carry a CheatAdd component, since the result of GetComponent is used
    /// at once to call Init.
    /// </summary>
    public static CheatAdd Create()
    {
        var obj = Instantiate(Resources.Load("GuiPrefab/Cheat_AddAll")) as GameObject;

        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());

        CheatAdd cheatAdd = obj.GetComponent<CheatAdd>();
        cheatAdd.Init();
        return cheatAdd;
    }

    /// <summary>
    /// Each button field must be assigned in the prefab, because every one is passed to
    /// UIEventListener.Get to attach its click handler.
    /// </summary>
    private void Init()
    {
        UIEventListener.Get(Add).onClick = AddTy;

        UIEventListener.Get(AddCoin).onClick = Add_Coin;

        UIEventListener.Get(AddMoney).onClick = Add_Money;
        UIEventListener.Get(AddExp).onClick = Add_Exp;
        UIEventListener.Get(close).onClick = OnEventClose;
        UIEventListener.Get(RefrshCache).onClick = Refrsh_Cache;
        UIEventListener.Get(Simulation).onClick = Simulation_day;
        UIEventListener.Get(addPatient).onClick = AddPatient;
        UIEventListener.Get(addPatientPlus).onClick = AddPatientPlus;
        UIEventListener.Get(medicalShip).onClick = OpenmedicalShip;
        UIEventListener.Get(login).onClick = Login;
        UIEventListener.Get(loginRe).onClick = OnRelogin;

        UIEventListener.Get(addGarbage).onClick = AddGarbage;

        UIEventListener.Get(summonDeath).onClick = SummonDeath;

        UIEventListener.Get(stopMatch).onClick = StopMatch;

        UIEventListener.Get(challengeSuccess).onClick = OnChallengeSuccess;

        UIEventListener.Get(alienBtn).onClick = OnAlien;

        UIEventListener.Get(callInspectorBtn).onClick = OnInspector;

        UIEventListener.Get(addSpecialPatientMsgBtn).onClick = OnAddSpecialPatient;

        UIEventListener.Get(addPromoteSuper).onClick = OnOpenPromoteSuper;

        UIEventListener.Get(tempWarehouseBtn).onClick = OnTempWarehouse;
        UIEventListener.Get(resetToOldVersionBtn).onClick = OnResetToOldVersion;
        // The Shit count is joined as text after the Garbage count, with 0 when that list is null,
        // so counts 3 and 2 give the prefix followed by "32".
        if (QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage) != null)
        {
            garbageNum.text = "垃圾数量" + QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage).Count + (QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Shit) != null ? QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Shit).Count : 0);
        }
        else
        {
            garbageNum.text = "垃圾数量" + 0;
        }
    }

    public void OnInspector(GameObject noUse)
    {
        InspectorCar.Create(true);
    }
    public void OnAlien(GameObject noUse)
    {
        if (UFO.instance == null)
        {
            UFO.Create();
        }
    }
    public void AddGarbage(GameObject noUse)
    {
        // The set is walked with foreach to reach a random element, because only its Count and
        // enumeration are used here.
        var set = QuavaNixDataManager.instance.GetAvailablePathSet(1);

        // The integer overload excludes the upper bound, so 5 positions give an index from 0 to 4.
        // An empty set gives 0, the loop never matches, and selectPos stays at zero.
        int index = Random.Range(0, set.Count);
        int a = 0;
        Vector2i selectPos = Vector2i.zero;
        foreach (Vector2i pos in set)
        {
            if (a == index)
            {
                selectPos = pos;
                break;
            }
            a++;
        }
        // Creates the object from the resource path "Building/16000" under underParent at the
        // chosen cell.
        var obj = QuavaNixUtility.CreateObj("Building/" + 16000, QuavaNixObjManager.instance.underParent, (Vector2)selectPos);
        // Moving it to the first sibling makes it render behind the other objects under the same
        // parent.
        obj.rectTransform.SetAsFirstSibling();
        obj.name = QuavaNixObjType.Garbage.ToString();
        // The data and view are linked in both directions before UpdateState runs, so that call
        // can reach the garbage object through info.
        GarbageInfo info = new GarbageInfo();
        Garbage garbage = (Garbage)obj;
        garbage.data = info;
        info.garbage = garbage;
        info.UpdateState(QuavaNixObjState.Down);
        // Unlike Init, this label shows only the Garbage list count.
        if (QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage) != null)
        {
            garbageNum.text = "垃圾数量" + QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage).Count;
        }
        else
        {
            garbageNum.text = "垃圾数量" + 0;
        }
    }

    /// <summary>
    /// int.Parse throws on empty or non-numeric text, so nothing is sent in that case.
    /// </summary>
    public void AddTy(GameObject go)
    {
        ID = int.Parse(id.value);
        NUM = int.Parse(num.value);
        // The module field picks the server action, and the code and callbacks are the same for
        // every command in this class.
        SocketNetCommand scmd = new SocketNetCommand(250, OnSuccess, OnFail);
        scmd.AddField("module", "addBag");
        scmd.AddField("type", ID);
        scmd.AddField("num", NUM);
        SocketDelayManager.Instance.SendDelay(scmd, true);
    }

    /// <summary>
    /// Fixed type and amount, so no input is read, unlike AddTy.
    /// </summary>
    public void Add_Coin(GameObject go)
    {
        SocketNetCommand scmd = new SocketNetCommand(250, OnSuccess, OnFail);
        scmd.AddField("module", "addBag");
        scmd.AddField("type", 101);
        scmd.AddField("num", 10000);
        SocketDelayManager.Instance.SendDelay(scmd, true);
    }

    public void Add_Money(GameObject go)
    {
        SocketNetCommand scmd = new SocketNetCommand(250, OnSuccess, OnFail);
        scmd.AddField("module", "addBag");
        scmd.AddField("type", 102);
        scmd.AddField("num", 10000);
        SocketDelayManager.Instance.SendDelay(scmd, true);
    }

    public void Add_Exp(GameObject go)
    {
        SocketNetCommand scmd = new SocketNetCommand(250, OnSuccess, OnFail);
        scmd.AddField("module", "addBag");
        scmd.AddField("type", 100003);
        scmd.AddField("num", 1000000);
        SocketDelayManager.Instance.SendDelay(scmd, true);
    }

    public void Refrsh_Cache(GameObject go)
    {
        SocketNetCommand scmd = new SocketNetCommand(250, OnSuccess, OnFail);
        scmd.AddField("module", "refreshConfig");
        SocketDelayManager.Instance.SendDelay(scmd, true);
    }

    public void Simulation_day(GameObject go)
    {
        SocketNetCommand scmd = new SocketNetCommand(250, OnSuccess, OnFail);
        scmd.AddField("module", "mack1Day");
        SocketDelayManager.Instance.SendDelay(scmd, true);
    }
    public void OnResetToOldVersion(GameObject go)
    {
        SocketNetCommand scmd = new SocketNetCommand(250, OnSuccess, OnFail);
        scmd.AddField("module", "resetProfileVersion");
        SocketDelayManager.Instance.SendDelay(scmd, true);
    }

    private void AddPatient(GameObject go)
    {
        // Any integer typed in is cast to QuavaNixObjType, even one with no matching member.
        PatientManager.GetInstance().CreateAPatient((QuavaNixObjType)int.Parse(patientId.text), true);
    }

    private void AddPatientPlus(GameObject go)
    {
        StartCoroutine(AddpatientNum());
    }

    IEnumerator AddpatientNum()
    {
        // Yielding a plain value makes Unity resume the coroutine on the next frame.
        yield return 5;
        // num.value is parsed again on every pass, so editing the field while this runs changes
        // the bound. With 0.1 seconds per patient, 10 patients take about one second.
        for (int i = 0; i < int.Parse(num.value); i++)
        {
            yield return new WaitForSeconds(0.1f);
            PatientManager.GetInstance().CreateAPatient((QuavaNixObjType)int.Parse(patientId.text), true);
        }
    }

    private void StopMatch(GameObject go)
    {
        SocketNetCommand scmd = new SocketNetCommand(250, OnSuccess, OnFail);
        scmd.AddField("module", "stopMatch");
        SocketDelayManager.Instance.SendDelay(scmd, true);
    }

    private void OpenmedicalShip(GameObject go)
    {
        SocketNetCommand scmd = new SocketNetCommand(250, OnSuccess, OnFail);
        scmd.AddField("module", "startMatch");
        SocketDelayManager.Instance.SendDelay(scmd, true);
    }

    private void SummonDeath(GameObject go)
    {
        PatientManager.GetInstance().deathState._DeathComing(true);
    }

    public void OnEventClose(GameObject go)
    {
        // Requires a UIComponent on the same GameObject; its End call closes the panel.
        gameObject.GetComponent<UIComponent>().End();
    }

    public void Login(GameObject go)
    {
        HTSceneManager.GetInstance().Logout();
    }

    public void OnRelogin(GameObject noUse)
    {
    }

    private void OnSuccess(JsonValue json)
    {
        // Reached only after the delayed send returns a reply; the json is logged before currency
        // changes are applied.
        Debug.Log(JsonUtility.ToString(json));
        // Passing true applies any currency in the reply, which is how the addBag cheats show up
        // in the player's totals.
        KnapsackManager.GetInstance().ProcessCurrency(json, true);
    }

    private void OnFail(JsonValue json)
    {
    }

    private void OnChallengeSuccess(GameObject go)
    {
        // Challenge config 1 is set as current before setCheatLevelInfo runs, so that call works
        // on that config. The success panel then opens with the values 3 and 100.
        ChallengeManager.GetInstance().SetCurChallengeConfig(ChallengeManager.GetInstance().GetChallengeConfigById(1));
        ChallengeManager.GetInstance().setCheatLevelInfo();
        ChallengeResultPanelControl.CreateSuccess(3, 100);
    }

    private void OnAddSpecialPatient(GameObject go)
    {
        PatientManager.GetInstance().CreateSpecialPatientMsg();
    }

    private void OnOpenPromoteSuper(GameObject go)
    {
        // Opens the promotion with the fixed id 23023.
        WorkerSaleManager.GetInstance().OpenPromote(23023);
    }

    private void OnTempWarehouse(GameObject go)
    {
        // Sends the tempWarehouse module with the same callbacks, so any currency in the reply is
        // applied as well.
        SocketNetCommand scmd = new SocketNetCommand(250, OnSuccess, OnFail);
        scmd.AddField("module", "tempWarehouse");
        SocketDelayManager.Instance.SendDelay(scmd, true);
    }
}
