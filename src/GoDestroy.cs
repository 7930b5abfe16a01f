/*
 * Runs a callback when a GameObject is destroyed: Create attaches a GoDestroy to the holder and
 * registers the delegate, which Unity's OnDestroy then invokes.
 */
using UnityEngine;

public class GoDestroy : MonoBehaviour {

    private SystemDelegate.VoidDelegate mDestroyDel;
    public static GoDestroy Create(GameObject holder, SystemDelegate.VoidDelegate destroyDel)
    {
        GoDestroy gd = holder.AddComponent<GoDestroy>();
        gd.Init(destroyDel);
        return gd;
    }
    private void Init(SystemDelegate.VoidDelegate initDel)
    {
        mDestroyDel += initDel;
    }

    public void OnDestroy()
    {
        if (mDestroyDel != null)
        {
            mDestroyDel();
        }
    }
}
