/*
 * Places a score marker on the horizontal track and labels it with the score. The x offset uses
 * the same scale as the ship icons: score times 360, divided by the configured distance unit.
 */
using UnityEngine;

public class MedicalShipMatchItemLabShow : MonoBehaviour
{

    public const float mShowDis = 360;
    public UILabel lineLab;

    private MedicakShipMatckInfo mMatchInfo;

    public static MedicalShipMatchItemLabShow Create(
        GameObject preItem,
        GameObject parent, 
        int score)
    {
        GameObject obj = GameObject.Instantiate(preItem);
        NGUIUtility.SetParent(obj, parent);
        obj.SetActive(true);

        // The offset is added to the prefab's own x; with a unit of 5000, a score of 2500 lands
        // 180 units to the right.
        obj.GetComponent<Transform>().localPosition = new Vector3(
            obj.GetComponent<Transform>().localPosition.x + score * mShowDis / GlobalConfig.GetInstance().medicalShipMatckShowDisUnit,
            obj.GetComponent<Transform>().localPosition.y,
            obj.GetComponent<Transform>().localPosition.z);

        MedicalShipMatchItemLabShow item = obj.GetComponent<MedicalShipMatchItemLabShow>();       
        item.Refresh(score);
        return item;
    }

    public void Refresh(int score)
    {
        lineLab.text = score.ToString();
    }
}
