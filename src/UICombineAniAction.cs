/*
 * Runs several UIAniAction players at once as one action, forwarding OnPanelStart to each and
 * starting all their Execute coroutines together on this component. It finishes either after the
 * inherited finishTime or, when isUseTimeToFinish is false, once every player reports IsFinish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICombineAniAction : UIAniAction
{
    public UIAniAction[] players = new UIAniAction[]{};
    public bool isUseTimeToFinish = true;
    
    public override void OnPanelStart()
    {
        foreach (var ani in players)
        {
            ani.OnPanelStart();
        }
    }
    
    public override IEnumerator ExecuteImpl()
    {
        foreach (var ani in players)
        {
            StartCoroutine(ani.Execute());
        }

        if (isUseTimeToFinish)
        {
            yield return new WaitForSeconds(finishTime);
        }
        else
        {
            // Polls every 0.1 s; with an empty players array the loop ends after the first wait.
            do
            {
                yield return new WaitForSeconds(0.1F);
                bool isFinish = true;
                foreach (var ani in players)
                {
                    if (!ani.IsFinish())
                    {
                        isFinish = false;
                        break;
                    }
                }
                
                if(isFinish)
                    yield break;

            } while (true);
        }
    }
}
