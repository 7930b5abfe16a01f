/*
 * Plays a one-shot cloud animation parented to a building and sized to its footprint, then invokes
 * onComplete and destroys itself once every frame of the Action animation has played.
 */
using System.Collections;
using System.Collections.Generic;
using QuavaNix;
using UnityEngine;

public class BuildCompleteCloud : MonoBehaviour
{
    public Anim2DController anim;
    public SystemDelegate.VoidDelegate onComplete;

    private const float scaleUnit = 4;

    public static BuildCompleteCloud Create(QuavaNixBuilding building)
    {
        GameObject obj = Instantiate(Resources.Load("QuavaNixObj/Others/BuildCompleteCloud")) as GameObject;
        QuavaNixUtility.SetParent(obj, building.gameObject);

        BuildCompleteCloud cloud = obj.GetComponent<BuildCompleteCloud>();
        cloud._Init(building);

        return cloud;
    }

    public void _Init(QuavaNixBuilding building)
    {
        // Scale is footprint width / 4 × 1.5, so an 8-wide building gets 8 / 4 × 1.5 = 3.
        transform.localScale = Vector3.one * _GetMyScale(building.objSize.x) * 1.5f;
        StartCoroutine(_DelayDestroy());
    }

    public float _GetMyScale(float x)
    {
        return x/scaleUnit;
    }

    public IEnumerator _DelayDestroy()
    {
        Anim2DData data = anim.GetAnimData(Anim2DState.Action);

        // The wait is frame count × frame time, e.g. 12 frames at 0.1 s gives 1.2 s, so an
        // onComplete set by the caller after Create returns is still seen here.
        yield return new WaitForSeconds(data.frameImage.Count * data.frameTime);

        if(onComplete != null)
        {
            onComplete();
        }

        Destroy(gameObject);
    }
}
