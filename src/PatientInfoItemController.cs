/*
 * Builds and updates a list row that shows a building icon and a three-way progress state. Create
 * clones a template under a parent and sets the icon from the object type, and ChangeState then
 * switches the row's three indicator objects to match a State value.
 */
using UnityEngine;
using QuavaNix;

public class PatientInfoItemController : MonoBehaviour
{
    public enum State { AreadyComplete, Running, Remain };

    public UISprite buildingIcon;
    public GameObject green;
    public GameObject completeTip;
    public GameObject personImage;
    public UISprite person;

    /// <summary>
    /// The template is switched on only while it is cloned, so the copy starts active and the
    /// template is left inactive afterwards.
    /// </summary>
    public static PatientInfoItemController Create(GameObject preItem, GameObject parent, QuavaNixObjType type)
    {
        preItem.SetActive(true);

        GameObject go = Instantiate<GameObject>(preItem);

        NGUIUtility.SetParent(go, parent);

        PatientInfoItemController controller = go.GetComponent<PatientInfoItemController>();
        controller._Init(type);

        preItem.SetActive(false);

        return controller;
    }

    void _Init(QuavaNixObjType type)
    {
        // The sprite name is the numeric enum value, so a type whose value is 12 selects sprite
        // "12". The 0.6 scale is applied after the pixel-perfect resize.
        buildingIcon.spriteName = ((int)type).ToString();
        buildingIcon.MakePixelPerfect();
        buildingIcon.transform.localScale = new Vector3(0.6f, 0.6f, 1);
    }

    public void ChangeState(State state)
    {
        switch (state)
        {
            case State.AreadyComplete:
                green.SetActive(true);
                completeTip.SetActive(true);
                personImage.SetActive(false);
                break;
            case State.Running:
                green.SetActive(true);
                completeTip.SetActive(false);
                personImage.SetActive(true);
                break;
            case State.Remain:
                green.SetActive(false);
                completeTip.SetActive(false);
                personImage.SetActive(false);
                break;
        }
    }
}
