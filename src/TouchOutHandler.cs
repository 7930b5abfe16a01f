/*
 * Reports presses that land outside the object it is attached to. CreateTouchOut adds the
 * component to the holder and stores the callback. Each frame, every new touch or left mouse press
 * is raycast from the 2D UI camera. The callback runs when nothing is hit, or when the hit object
 * is neither this GameObject nor one whose name contains "LoadingMaskLayer".
 */
using System;
using DG.Tweening;
using SystemDelegate;
using UnityEngine;

public class TouchOutHandler : MonoBehaviour
{
    public static TouchOutHandler CreateTouchOut(GameObject holder, VoidDelegate clickOutCallback)
    {
        TouchOutHandler outHandler = holder.AddComponent<TouchOutHandler>();
        outHandler.mClickCallBack = clickOutCallback;
        return outHandler;
    }

    private Camera mTargeCamera;
    private VoidDelegate mClickCallBack;
    private Vector2 mPosition;

    private void Update()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer
            || Application.platform == RuntimePlatform.Android)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                switch (t.phase)
                {
                    // Only new touches count; two fingers landing in the same frame can run the
                    // callback twice.
                    case TouchPhase.Began:   //touch down - 按住
                        this.OnTouchSelfBegan(new TouchPosition(t.fingerId, t.position));
                        break;
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                mPosition.x = Input.mousePosition.x;
                mPosition.y = Input.mousePosition.y;
                this.OnTouchSelfBegan(new TouchPosition(0, mPosition));
            }
        }
    }

    private void OnTouchSelfBegan(TouchPosition touch)
    {
        GameObject select = SelectObject(touch.pos);

        // A press that hits no collider counts as outside.
        if (select == null)
        {
            Callback();
            return;
        }

        // Presses on the loading mask are ignored, so they never count as outside.
        if(select.name.Contains("LoadingMaskLayer"))
            return;

        // Only an exact match is ignored; a child with its own collider counts as outside.
        if (select == base.gameObject)
            return;

        Callback();
    }

    private void Callback()
    {
        if (mClickCallBack != null)
        {
            mClickCallBack();
        }
    }

    private GameObject SelectObject(Vector3 pos)
    {
        if (mTargeCamera == null)
        {
            // The camera is taken from UIManager on the first press and then reused.
            mTargeCamera = UIManager.GetInstance().camera2D;
        }

        Ray ray = mTargeCamera.ScreenPointToRay(pos);
        RaycastHit hit;
        // Physics.Raycast uses 3D physics, so only objects with 3D colliders can be hit.
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
        {
            return hit.transform.gameObject;
        }

        return null;
    }
}
