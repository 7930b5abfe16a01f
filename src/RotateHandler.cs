/*
 * Lets the player spin a 3D object about its Y axis by dragging. Update turns touches on Android
 * and iOS, or the left mouse button elsewhere, into began, moved and ended calls. A begin raycasts
 * from the 3D camera and, on a hit, records that object and the touch. Moves from the same touch
 * ID rotate it by the horizontal change, and an end releases it. Only one touch is followed at a
 * time; others are ignored until it ends.
 */
using UnityEngine;

public class RotateHandler : MonoBehaviour
{
    public GameObject target_;
    protected Vector2 position_;
    /// <summary>
    /// Null when no drag is in progress; each move replaces it, so every delta is measured from the
    /// previous position.
    /// </summary>
    protected TouchPosition touch_;
    protected GameObject selectObject_;

    public float rotateSpeed = 1f;
    public bool IsMainScenRotate;

    public void OnTouchSelfBegan(TouchPosition touch)
    {
        if (touch_ != null)
            return;

        // With IsMainScenRotate set, a drag starts only when the 3D camera exists and is enabled,
        // at most one UI is open and the base panel is showing.
        if (IsMainScenRotate && IsCannotClick())
            return;

        GameObject go = SelectObject(touch.pos);
        if (go != null)
        {
            touch_ = touch;
            selectObject_ = go;
        }
    }

    /// <summary>
    /// 多点触摸结束
    /// </summary>
    /// <param name="touch"></param>
    public void OnTouchSelfEnded(TouchPosition touch)
    {
        if (touch_ != null && touch_.touchID == touch.touchID)
        {
            touch_ = null;
        }
    }

    public void OnTouchSelfMoved(TouchPosition touch)
    {
        if (touch_ == null) return;

        if (touch_.touchID != touch.touchID) return;
     
        Vector3 delta = (touch.pos - touch_.pos);
        // Only horizontal motion counts: the angle is -0.5 × delta.x × rotateSpeed degrees about
        // Y. For example, a 20-pixel drag right at speed 1 turns -10 degrees.
        selectObject_.transform.localRotation = Quaternion.Euler(0, -0.5f * delta.x * rotateSpeed, 0) * selectObject_.transform.localRotation;
        touch_ = touch;
    }

    private bool IsCannotClick()
    {
        if (UIManager.GetInstance().camera3D == null || !UIManager.GetInstance().camera3D.enabled || UIManager.GetInstance().GetUICount() > 1 || !UIManager.GetInstance().IsBasePanel())
            return true;

        return false;
    }

    protected GameObject SelectObject(Vector3 pos)
    {
        // Casts an unlimited-distance ray through the screen point and returns the hit transform's
        // object, or null if nothing is hit.
        Ray ray = UIManager.GetInstance().camera3D.ScreenPointToRay(pos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
        {
            return hit.transform.gameObject;
        }
        return null;
    }

    public void Update()
    {
        // Stationary touches are ignored, and a canceled touch ends the drag just like a lifted
        // one.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                var touch = Input.GetTouch(i);
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        OnTouchSelfBegan(new TouchPosition(touch.fingerId, touch.position));
                        break;
                    case TouchPhase.Moved:
                        OnTouchSelfMoved(new TouchPosition(touch.fingerId, touch.position));
                        break;
                    case TouchPhase.Canceled:
                       OnTouchSelfEnded(new TouchPosition(touch.fingerId, touch.position));
                        break;
                    case TouchPhase.Ended:
                       OnTouchSelfEnded(new TouchPosition(touch.fingerId, touch.position));
                        break;
                }
            }
        }
        else
        {
            // The mouse is always reported as touch ID 0, reusing position_ for the coordinates.
            if (Input.GetMouseButtonDown(0)){
                position_.x = Input.mousePosition.x;
                position_.y = Input.mousePosition.y;
                OnTouchSelfBegan(new TouchPosition(0, position_));
            }
            else if (Input.GetMouseButton(0))
            {
                position_.x = Input.mousePosition.x;
                position_.y = Input.mousePosition.y;
                OnTouchSelfMoved(new TouchPosition(0, position_));
            }
            else if(Input.GetMouseButtonUp(0))
            {
                position_.x = Input.mousePosition.x;
                position_.y = Input.mousePosition.y;
                OnTouchSelfEnded(new TouchPosition(0, position_));
            }
        }
    }
}
