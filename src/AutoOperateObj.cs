/*
 * A pooled label with a number, a fill bar and an animation that follows a QuavaNixObj at a fixed
 * offset. Create takes an instance from PoolManager, passing _CreateInstance as the factory, and
 * ResetData binds it to a target by subscribing to the target's onPosUpdate. Done recycles the
 * label; ClearData unsubscribes and parks it off-screen. ResetData and ClearData must alternate,
 * or the handler stays attached to an old target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AutoOperateObj : MonoBehaviour, ISoluble<QuavaNix.QuavaNixObj, Vector3>, IBaseSoluble
{
    public Animation animtion;
    public Text text;
    public Image fill;

    private QuavaNix.QuavaNixObj _target;
    private Vector3 _offset;

    public static AutoOperateObj Create(QuavaNix.QuavaNixObj obj, Vector3 offset)
    {
        return PoolManager.instance.GetOrCreateInstance<AutoOperateObj, QuavaNix.QuavaNixObj, Vector3>(obj, offset, _CreateInstance);
    }

    public void Refresh(string num, float percent)
    {
        text.text = num;
        // Unity clamps Image.fillAmount to 0..1, so percent is expected in that range.
        fill.fillAmount = percent;

        animtion.Play();
    }

    public void Done()
    {
        PoolManager.instance.Recycle(this);
    }

    public void ResetData(QuavaNix.QuavaNixObj obj, Vector3 offset)
    {
        _target = obj;
        _offset = offset;

        // Each ResetData needs one matching ClearData; a second subscribe without it makes the
        // target call _OnPosChange twice.
        _target.onPosUpdate += _OnPosChange;
        transform.localPosition = _target.transform.localPosition;
        transform.localPosition += _offset;

        animtion.Stop();
    }

    public void ClearData()
    {
        _target.onPosUpdate -= _OnPosChange;
        // Off-screen parking point used while the object sits in the pool.
        transform.localPosition = new Vector3(-10000, -10000);
    }

    private void OnDestroy()
    {
        PoolManager.instance.Remove<AutoOperateObj>(this);
    }

    private static AutoOperateObj _CreateInstance()
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>("QuavaNixObj/Others/AutoOperateObj"));
        QuavaNix.QuavaNixUtility.SetParent(obj, QuavaNix.QuavaNixObjManager.instance.uiParent);
        return obj.GetComponent<AutoOperateObj>();
    }


    private void _OnPosChange(QuavaNix.QuavaNixObj obj)
    {
        transform.localPosition = obj.transform.localPosition;
        transform.localPosition += _offset;
    }
}
