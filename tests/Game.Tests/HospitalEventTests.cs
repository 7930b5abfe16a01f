using System.Collections.Generic;
using QuavaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 16, hospital events, on the map the world tests build.
/// </summary>
public class HospitalEventTests
{
    [Fact]
    public void StrollingPatientDropsLitterThatBlocksBuildingUntilItIsCleaned()
    {
        WorldTests.EnterMap();
        // The litter prefab "Building/16000": the Garbage with its image.
        var litter = (GameObject)Resources.Load(QuavaNixUtility.MY_RESOURCE_PATH + "Building/16000");
        if (litter.GetComponent<Garbage>() == null)
        {
            litter.AddComponent<Garbage>().objType = QuavaNixObjType.Garbage;
            litter.GetComponent<Garbage>().garbageImage = WorldTests.Part(litter, "Image").AddComponent<Image>();
        }
        QuavaNixPatient patient = WorldTests.NewPatient((QuavaNixObjType)31001);

        // Every rubbishTime seconds on open ground the patient may drop litter where it stands.
        GameHost.RunUntil(() => QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage) != null, 30000);
        var garbage = (Garbage)QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage)[0];
        Assert.Equal(QuavaNixObjState.Normal, garbage.data.currentState);
        Assert.True(QuavaNixDataManager.instance.CheckPosIsAble(garbage.gridPos));
        Assert.False(QuavaNixDataManager.instance.SimpleCheckCanBuild(garbage));

        // The cleaner's work ends in the Delete state: the litter leaves the map.
        garbage.data.UpdateState(QuavaNixObjState.Delete);
        EngineLoop.RunFrames(2);
        Assert.True(garbage == null);
        Assert.Null(QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage));
    }
}
