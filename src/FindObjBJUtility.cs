/*
 * Static helpers that locate panel objects under the UI anchor, build slash-separated paths for
 * objects, and reparent objects while keeping their local layout. They can also fire a toggle's or
 * button's click from code. GetComponentObj resolves a panel through panelParent by the first
 * segment of a path such as GetPath produces. TriggerEvent drives an object's UIToggle or
 * UIButton, passes optional guide data along, and then calls its UIEventListener click handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class FindObjBJUtility
{
    
   static Transform mPanelParent = null;
    const string ContainerName = "Camera";

    /// <summary>
    /// The getter re-reads the UI anchor from UIManager on every access and overwrites
    /// mPanelParent, so a value given to the setter is replaced by the next read.
    /// </summary>
    public static Transform panelParent { 
		get {
            mPanelParent = UIManager.GetInstance().GetUIAnchor().transform;
			return mPanelParent;
		}

		set { 
            mPanelParent = value;
		}
	}

	public static GameObject GetComponentObj(string path)
    {
        // Only the first segment is used: for "Shop/Item/Icon" the lookup is for a direct child of
        // the anchor named "Shop".
        string[] arrPath = path.Split('/');
        if (arrPath.Length <= 0)
        {
            return null;
        }

        Transform trans = panelParent.Find(arrPath[0]);

        // Falls back to the name Unity gives instantiated prefabs, so "Shop" also matches
        // "Shop(Clone)".
        if(trans == null)
            trans = panelParent.Find(arrPath[0] + "(Clone)");

        if (trans == null)
            return null;

        return trans.gameObject;
    }

    public static string GetPath(GameObject obj)
    {
        string str = string.Empty;

        // Collects names from obj up to, but not including, the first ancestor named "Camera", or
        // up to the root if there is none. For Camera/Panel/Button the result is "Panel/Button/".
        // A null or parentless object yields just "/".
        if (obj != null && obj.transform.parent != null)
        {
            List<string> list = new List<string>();
            list.Add(obj.name);
            Transform t = obj.transform;

            while (true)
            {
                t = t.transform.parent;

                if (t == null)
                    break;

                if (t.name == ContainerName)
                {
                    break;
                }
                list.Add(t.name);
            }

            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (str.Equals(string.Empty))
                {
                    str = list[i];
                }
                else
                {
                    str = str + "/" + list[i];
                }
            }
        }
        str += "/";
        Debug.Log("str:" + str);
        return str;
    }

    public Transform GetObjParent(Transform t)
    {
        return t.parent;
    }

    public static GameObject FindChild(GameObject ObjParent, string strChildName)
    {
        // Tries a direct child or relative path first, then searches all descendants, including
        // inactive ones, for the first exact name. GetComponentsInChildren also returns ObjParent
        // itself, so a parent with that name matches itself.
        Transform tTemp = ObjParent.transform.Find(strChildName);

        if (tTemp != null)
        {
            return tTemp.gameObject;
        }

        Transform[] allChildren = ObjParent.GetComponentsInChildren<Transform>(true);

        foreach (Transform child in allChildren)
        {
            if (child.gameObject.name == strChildName)
            {
                return child.gameObject;
            }
        }

        return null;
    }

    public static void TriggerEvent(GameObject obj)
    {
        TriggerEvent(obj, string.Empty);
    }

    public static void SetObjParent(GameObject obj, Transform parent)
    {
        SetObjParent(obj, parent, string.Empty);
    }

    public static void SetObjParent(GameObject obj, Transform parent, string name)
    {
        // Local position and scale are saved before SetParent and restored after it, because
        // SetParent keeps world values by default and would otherwise change the local ones under
        // the new parent.
        Vector3 pos = obj.transform.localPosition;
        Vector3 scal = obj.transform.localScale;
        // An empty name keeps the object's current name.
        if (!name.Equals(string.Empty))
        {
            obj.transform.name = name;
        }

        obj.transform.SetParent(parent);
        obj.transform.localPosition = pos;
        obj.transform.localScale = scal;
    }

    public static void TriggerEvent(GameObject obj, string data)
    {
        if (obj == null)
        {
            return;
        }
            
        // A toggle takes precedence: if one is present, its Start runs and its value is set to
        // true, and any UIButton is not clicked. Otherwise a UIButton click is simulated.
        UIToggle toggle = obj.GetComponent<UIToggle>();
        if (toggle == null)
        {
            UIButton btn = obj.GetComponent<UIButton>();
            if (btn != null)
            {
                if (!data.Equals(string.Empty))
                {
                    btn.GuideData = data;
                }
                OnClickBtn(btn);
            }

        }
        else
        {
            if (!data.Equals(string.Empty))
            {
                toggle.GuideData = data;
            }

            toggle.Start();
            toggle.value = true;
        }

		BJDebug.Log ("start UIEventListener called ");

        // Runs after the toggle or button step, so an object with both a UIButton and a listener
        // gets both handlers.
        UIEventListener listener = obj.GetComponent<UIEventListener>();
        if (listener != null && listener.onClick != null)
        {
			BJDebug.Log ("UIEventListener called ");
            listener.onClick(listener.gameObject);
        }
    }

    private static void OnClickBtn(UIButton btn)
    {
        // Clicks only when no other button is being processed (UIButton.current is null) and btn
        // is enabled. While EventDelegate.Execute runs, handlers reading UIButton.current see btn,
        // and it is cleared afterwards.
        if (btn != null && UIButton.current == null && btn.isEnabled)
        {
            UIButton.current = btn;
            EventDelegate.Execute(btn.onClick);
            UIButton.current = null;
        }
    }
}
