/*
 * Shows one ranking row by copying the given player name and time text into two labels.
 */
using UnityEngine;

public class ChallengeRankingItem : MonoBehaviour
{
    public UILabel playerName;
    public UILabel time;

    public void Init(string name_, string time_)
    {
        playerName.text = name_;
        time.text = time_;
    }
}
