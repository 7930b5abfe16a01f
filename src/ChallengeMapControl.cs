/*
 * Fills one map page with level items for consecutive ids from startId to endId, one per slot in
 * levelPos, and stops when either runs out. A tapped level opens its info panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeMapControl : MonoBehaviour
{
    public GameObject levelItemPre;
    public UIComponent challengeMainUIC;

    public GameObject[] levelPos;

    public void Init(int startId, int endId)
    {
        int i = startId;

        Dictionary<int, ChallengeConfig> configs = ChallengeManager.GetInstance().GetChallengeConfig();
        for (int j = 0; j < levelPos.Length; ++j)
        {
            if (i > endId)
            {
                break;
            }
            GameObject item = NGUITools.AddChild(levelPos[j], levelItemPre);

            ChallengeLevelItemControl cic = item.GetComponent<ChallengeLevelItemControl>();
            // configs[i] expects every id in the range to exist in the config table.
            cic.Init(configs[i]);
            cic.del = OnLevelItem;

            i++;
        }
    }

    private void OnLevelItem(int id)
    {
        // The info panel receives CloseChallengePanel, which ends the challenge menu's
        // UIComponent.
        ChallengeInfoPanelControl.Create(id, CloseChallengePanel);
    }

    private void CloseChallengePanel()
    {
        challengeMainUIC.End();
    }
}
