/*
 * Hides its game object, or destroys it immediately when isDestory is set, on any frame with at
 * least one touch.
 */
using UnityEngine;

public class AutoCloseWhenClick : MonoBehaviour
{
    public bool isDestory = false;
	void Update () {
        if (Input.touchCount > 0)
        {
            HideSelf();
        }
	}

    void HideSelf()
    {   
        if (isDestory) {
            DestroyImmediate(gameObject);
            return;
        }
        gameObject.SetActive(false);
    }
}
