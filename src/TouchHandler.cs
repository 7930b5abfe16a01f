/*
 * Tracks a single press on 3D objects. On iPhone and Android it reads touches, elsewhere the left
 * mouse button. A new press is raycast from the camera to find the object under it. The first
 * press that hits something locks touch_ to its finger id and keeps the hit object in
 * selectObject_. Later presses are ignored until that same id ends or is cancelled, and
 * GetSelectBall reports the held object in the meantime.
 */
using DG.Tweening;
using SystemDelegate;
using UnityEngine;

/// <summary>
/// One pointer event: finger id plus screen position; mouse input always uses id 0.
/// </summary>
public class TouchPosition
{
    public int touchID;
    public Vector3 pos;
    public TouchPosition(int id, Vector3 position)
    {
        touchID = id;
        pos = position;
    }
}

public class TouchHandler : MonoBehaviour
{
    public Camera targeCamera;
   
    private GoDelegate mClickCallBack;
    private GameObject selectObject_;
    private Vector2 position_;
    private TouchPosition touch_;
    float mStartTime;

    //new 返回选中的木偶
    public GameObject GetSelectBall()
    {
        return selectObject_;
    }

    //new 设置点击的回掉函数
    public void SetClickCallBack(GoDelegate callBack)
    {
        this.mClickCallBack = callBack;
    }

    private void Update()
    {
        // Only iPhone and Android use the touch API; the editor and desktop builds go through the
        // mouse branch.
        if (Application.platform == RuntimePlatform.IPhonePlayer
             || Application.platform == RuntimePlatform.Android)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                switch (t.phase)
                {
                    case TouchPhase.Began:   //touch down - 按住
                        // t.position is a Vector2, converted to a Vector3 with z 0 for the
                        // raycast.
                        this.OnTouchSelfBegan(new TouchPosition(t.fingerId, t.position));   
                        break;
                    case TouchPhase.Ended:          //touch up - 停止按住
                        this.OnTouchSelfEnded(new TouchPosition(t.fingerId, t.position)); 
                        break;
                    // A cancelled touch is handled like a release, so a lost finger does not leave
                    // touch_ stuck.
                    case TouchPhase.Canceled:       //touch canceled/cleared - 干预
                        this.OnTouchSelfEnded(new TouchPosition(t.fingerId, t.position)); 
                        break;
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                position_.x = Input.mousePosition.x;
                position_.y = Input.mousePosition.y;
                this.OnTouchSelfBegan(new TouchPosition(0, position_));
            }
            else if (Input.GetMouseButtonUp(0))
            {
                position_.x = Input.mousePosition.x;
                position_.y = Input.mousePosition.y;
                this.OnTouchSelfEnded(new TouchPosition(0, position_));
            }
            else if (Input.GetMouseButton(0))
            {
                // While the button is held, only position_ is updated; no handler runs.
                position_.x = Input.mousePosition.x;
                position_.y = Input.mousePosition.y;
               
            }
        }
    }

    private GameObject SelectObject(Vector3 pos)
    {
        if (targeCamera == null)
        {
            // Falls back to a Camera on the same GameObject when no camera was assigned.
            targeCamera = base.gameObject.GetComponent<Camera>();
        }

        Ray ray = targeCamera.ScreenPointToRay(pos);
        RaycastHit hit;
        // The ray has unlimited length and hits the nearest collider.
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
        {
            if (hit.transform != null)
            {
                return hit.transform.gameObject;
            }
        }
        return null;
    }

    private void OnTouchSelfBegan(TouchPosition touch)
    {
        // While one press is tracked, new presses are ignored; a second finger landing while the
        // first holds does nothing.
        if (this.touch_ != null)
        {
            return;
        }

        selectObject_ = this.SelectObject(touch.pos);

        // A press that hits nothing leaves touch_ null, so the next press tries again.
        if (selectObject_ != null)
        {
            touch_ = touch;
            mStartTime = Time.time;
        }
    }

    private void OnTouchSelfEnded(TouchPosition touch)
    {
        // Only the tracked id clears the state: with finger 0 tracked, finger 1 ending changes
        // nothing.
        if (touch_ != null && touch_.touchID == touch.touchID)
        {
            touch_ = null;
            selectObject_ = null;
        }
    }
}
