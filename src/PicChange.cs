/*
 * Turns a card between a front and a back face with DOTween flips on click. Create clones a prefab
 * under a parent and names it; that name must parse as an int, because each flip broadcasts it
 * with "activity_down" or "activity_up". isNext and isBack say which way the next click turns.
 * OnChanged starts NextChange or BackChange, which disable the collider, turn the card edge-on,
 * swap sprite and text there, and finish the turn before clicks work again. NextChange shows the
 * next key in ActivityManager's config dictionary; BackChange restores the sprite given to Init.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PicChange : MonoBehaviour
{
    public GameObject go;

    public UILabel mTitle;

    public UISprite sprite;

    public float i;

    /// <summary>
    /// The card starts front-up; each coroutine swaps these two flags once its tweens are queued.
    /// </summary>
    public bool isNext = true;

    public bool isBack = false;

    public GameObject xTitle;
    public GameObject mActive;
    public GameObject mActiveTitle;
    public GameObject mActiveInfo;

    public GameObject mT;

    /// <summary>
    /// Front sprite name. Its first four characters are parsed as the current activity key, and
    /// BackChange restores this name.
    /// </summary>
    public string spName;
    public static PicChange Create(GameObject obj, GameObject parent,string spriteName,string name)
    {
        GameObject go = NGUITools.AddChild(parent, obj);

        PicChange script = go.GetComponent<PicChange>();
        go.name = name;
        script.Init(spriteName, name);
        return script;
    }

    public void Init(string spriteName,string name)
    {
        spName = spriteName;
        sprite.spriteName = spName;
        mActiveInfo.GetComponent<TypewriterEffect>().enabled = true;
        // Clicks on go, not on this object, drive the flips.
        UIEventListener.Get(go).onClick = OnChanged;

    }
    public void OnChanged(GameObject go)
    {
        if (ActivityManager.GetInstance().GetConfigDic() == null)
        {
            return;
        }
        if (ActivityManager.GetInstance().GetConfigDic().Count == 0)
        {
            return;
        }

        // Only one branch runs per click: NextChange runs synchronously just up to its first
        // yield, so isBack is still false when checked below.
        if (isNext)
        {
            // With a single activity there is no other key to turn to, so the card stays as it is.
            if (ActivityManager.GetInstance().GetConfigDic().Count == 1)
            {
                return;
            }
            mTitle.gameObject.SetActive(false);
            mTitle.text = LanguageManager.GetInstance().GetText("active_title");
            StartCoroutine(NextChange());
        }
        if (isBack)
        {
            
            StartCoroutine(BackChange());
        }
    }

    IEnumerator BackChange()
    {
        while (isBack)
        {
            // The collider stays off until the last tween completes, so clicks during a flip are
            // ignored.
            GetComponent<BoxCollider>().enabled = false;
            yield return 0;
            transform.DOLocalRotateQuaternion(Quaternion.Euler(0, 180, 0), 0.2f).SetEase(Ease.Linear).OnComplete(() =>
            {
                StartCoroutine(textHide());
                transform.DOLocalRotateQuaternion(Quaternion.Euler(0, 90, 0), 0.2f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    // The broadcast happens at the edge-on point, before the front sprite is
                    // restored.
                    EventNotificationCenter.GetInstance().Broadcast<int>("activity_up", int.Parse(gameObject.name));
                    sprite.spriteName = spName;
                    StartCoroutine(TimeHide());
                    StartCoroutine(textView());
                    Destroy(mActiveInfo.GetComponent<TypewriterEffect>());
                    mActiveInfo.AddComponent<TypewriterEffect>();

                    mTitle.gameObject.SetActive(false);
                    sprite.transform.Rotate(new Vector3(0, 180, 0));
                    transform.DOLocalRotateQuaternion(Quaternion.Euler(0, 0, 0), 0.6f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        GetComponent<BoxCollider>().enabled = true;
                        StartCoroutine(TimeView());
                    });
                });
            });
            // These run before the tweens finish, so the loop makes one pass and the next click
            // takes the Next path.
            isNext = true;
            isBack = false;
        }

    }
    IEnumerator NextChange()
    {
        while (isNext)
        {
            GetComponent<BoxCollider>().enabled = false;
            yield return 0;
            transform.DOLocalRotateQuaternion(Quaternion.Euler(0, 0, 0), 0.2f).SetEase(Ease.Linear).OnComplete(() =>
            {
                StartCoroutine(TimeHide());
                StartCoroutine(textHide());
                transform.DOLocalRotateQuaternion(Quaternion.Euler(0, 90, 0), 0.2f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    // At 90 degrees the card is edge-on, so swapping the sprite and labels here is
                    // not seen.
                    sprite.gameObject.SetActive(true);
                    mTitle.gameObject.SetActive(true);
                    EventNotificationCenter.GetInstance().Broadcast<int>("activity_down", int.Parse(gameObject.name));
                    // Example: keys {1001, 1003, 1005} and spName "1003..." give 1004, which is
                    // skipped, then 1005; from "1005..." the key passes 1005 and wraps to 1001.
                    // int.Parse throws if these four characters are not digits.
                    string spNameNow = spName.Substring(0, 4);

                    int key = int.Parse(spNameNow);
                    key++;

                    int maxKey = int.MinValue;
                    int minKey = int.MaxValue;
                    foreach (int k in ActivityManager.GetInstance().GetConfigDic().Keys)
                    {
                        maxKey = Mathf.Max(maxKey, k);
                        minKey = Mathf.Min(minKey, k);
                    }

                    // Ends when a higher key is found; if the current key is the largest, the
                    // search wraps to the smallest key.
                    while (true)
                    {
                        if (key > maxKey)
                        {
                            key = minKey;
                            break;
                        }
                        if (!ActivityManager.GetInstance().GetConfigDic().ContainsKey(key))
                        {
                            key++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // spName is left unchanged, which is what lets BackChange put the original
                    // sprite back.
                    sprite.spriteName =key.ToString();
                    StartCoroutine(TimeView());
                    StartCoroutine(textView());
                    // Replacing the TypewriterEffect gives the new info text a fresh effect rather
                    // than the finished one.
                    Destroy(mActiveInfo.GetComponent<TypewriterEffect>());
                    mActiveInfo.AddComponent<TypewriterEffect>();

                    // The sprite is turned 180 degrees so it reads correctly once the card's own
                    // turn to 180 completes.
                    sprite.transform.Rotate(new Vector3(0, 180, 0));
                    transform.DOLocalRotateQuaternion(Quaternion.Euler(0, 180, 0), 0.6f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        GetComponent<BoxCollider>().enabled = true;
                    });
                });
            });
            isNext = false;
            isBack = true;
        }

    }
    IEnumerator textHide()
    {
        // After one frame, both labels' alpha is lowered with no yield between passes, so the
        // whole change completes within that frame; only the title's alpha decides when to stop.
        yield return 0;
        while (true)
        {
            if (mActiveTitle.GetComponent<UILabel>().alpha > 0)
            {
                mActiveTitle.GetComponent<UILabel>().alpha--;
                mActiveInfo.GetComponent<UILabel>().alpha--;
            }
            else
            {
                break;
            }
        }
    }
    IEnumerator textView()
    {
        yield return 0;
        while (true)
        {
            if (mActiveTitle.GetComponent<UILabel>().alpha <=255)
            {
                mActiveTitle.GetComponent<UILabel>().alpha++;
                mActiveInfo.GetComponent<UILabel>().alpha++;
            }
            else
            {
                break;
            }
        }
    }
    /// <summary>
    /// TimeView and TimeHide wait one frame before toggling mT.
    /// </summary>
    IEnumerator TimeView()
    {
        yield return 0;
        mT.SetActive(true);
    }
    IEnumerator TimeHide()
    {
        yield return 0;
        mT.SetActive(false);
    }
}
