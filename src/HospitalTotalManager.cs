/*
 * Manager that holds a HospitalInfoTotalInfo. Init stores this object for GetInstance and
 * subscribes NetLoadInfo to the fetch_player_info event, so GetInstance returns null until Init
 * has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HospitalTotalManager : BaseManager, IBaseManager {

    private static HospitalTotalManager instance;

    public HospitalInfoTotalInfo TotalInfo;

    public static HospitalTotalManager GetInstance()
    {
        return instance;
    }

    public override IEnumerator Init()
    {
        instance = this;
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);
        yield return 0;
    }

    private void NetLoadInfo(JsonValue arg1)
    {
    }

    public override void Clear()        
    {        
    }        

    public override void ClearData()        
    {        
    }


}
