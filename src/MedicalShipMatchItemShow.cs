/*
 * Shows one ship icon on the race track with its score. Create clones the prefab, copies the
 * configured distance unit and calls Refresh. Refresh sets the icon, slides the mark for other
 * ships and stacks the row by its index.
 */
using DG.Tweening;
using UnityEngine;


public class MedicalShipMatchItemShow : MonoBehaviour
{
    public GameObject markObj;
    public UISprite playerIcon;
    public UISprite mark;
    public UILabel scoreLab;

    /// <summary>
    /// Fallback scale, used only until Create replaces it with the configured unit.
    /// </summary>
    private float mShowDisUnit = 5000f;

    public static MedicalShipMatchItemShow Create(
        GameObject preItem, 
        GameObject parent,
        MedicakShipMatckInfo info,
        int index,
        bool isSelf = false)
    {
        GameObject obj = GameObject.Instantiate(preItem);
        NGUIUtility.SetParent(obj, parent);
        obj.SetActive(true);

        MedicalShipMatchItemShow item = obj.GetComponent<MedicalShipMatchItemShow>();
        item.mShowDisUnit = GlobalConfig.GetInstance().medicalShipMatckShowDisUnit;
        item.Refresh(info, index, isSelf);
        return item;
    }

    public void Refresh(MedicakShipMatckInfo info, int index, bool isSelf = false)
    {
        scoreLab.text = info.score.ToString();
        if (isSelf)
        {
            // No mark is moved for the own ship here; the panel controller positions and tweens
            // the own icon itself.
            playerIcon.spriteName = "YSJBS-Helicopter-self";
        }
        else
        {
            playerIcon.spriteName = "YSJBS-Helicopter-Player";
            Transform markTrans = markObj.transform;
            // The target x is score * 360 / unit. If the score changed, the mark jumps to the last
            // score's x and then tweens to the new one over 2 seconds; with unit 5000 that is from
            // 72 (score 1000) to 144 (score 2000).
            Vector3 objMove = new Vector3(info.score * 360 / mShowDisUnit, markTrans.localPosition.y, markTrans.localPosition.z);
            if (info.score!= info.lastScore)
            {
                markTrans.localPosition = new Vector3(info.lastScore * 360 / mShowDisUnit, markTrans.localPosition.y, markTrans.localPosition.z);
                markObj.transform.DOLocalMove(objMove, 2f);
            }
            else
            {
                markTrans.localPosition = objMove;
            }
        }
        transform.localPosition = new Vector3(transform.localPosition.x, -index * 110, 0); 
    }
}
