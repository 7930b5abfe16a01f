/*
 * Controls the lifetime of one UI panel on UIManager's stack. Awake registers it (pushed, or set
 * as base panel), optionally closes or hides panels beneath it a frame later, then NextFrameStep
 * plays openAction, or waits two frames, before NextFrame handles the 3D camera. End runs once:
 * EndImpl plays closeAction, pops the panel and destroys it now or after a reverse alpha fade,
 * while CloseImmediately skips the animations. Hide and Restore swap the layer of panels below,
 * and MoveOut and MoveIn park it off-screen with its child panels disabled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

[RequireComponent(typeof(UIPanel))]
public class UIComponent : MonoBehaviour
{
    public UIAniAction openAction;
    public UIAniAction closeAction;
    public bool isCloseUnderPanel = false;
    public bool isHideUnderPanel = false;
    public bool isUnLoad = false;
    public bool isWith3D = false;
    public bool isClose3DUI = false;
    public bool isFade = false;
    public bool isBasePanel = false;
    public bool isCanHidePanel = false;
    public SystemDelegate.VoidDelegate customDestroy;

    /// <summary>
    /// True only while openAction's coroutine runs inside NextFrameStep.
    /// </summary>
    protected bool isInitAniming = false;

    protected bool isClosed_ = false;
    protected BoxCollider[] boxColliders;

    protected bool mIsMoveOut = false;
    private TweenAlpha tweenAlpha;
    protected GUIEvent eventCache_ = new GUIEvent();
    /// <summary>
    /// Child panels that MoveOut disabled, so that MoveIn re-enables exactly those.
    /// </summary>
    protected List<UIPanel> mEnablePanels = new List<UIPanel>();

    //do not disable them
    protected List<BoxCollider> dontDisableList = new List<BoxCollider>();

    private MaskLayerProducer _mMask;
    /// <summary>
    /// Layer name saved by Hide; Restore does nothing while it is still empty.
    /// </summary>
    private string mCacheLayer = string.Empty;
    public string pageName = string.Empty;
    private const string LAYER_HIDE = "Water";

    public void Awake()
    {
        _mMask = GetComponent<MaskLayerProducer>();
        // tweenAlpha exists only when isFade was set at Awake; all later fade code reads it under
        // the same flag.
        if (isFade)
        {
            tweenAlpha = BJUtility.AddComponentIfNull<TweenAlpha>(gameObject);
            tweenAlpha.from = 0;
            tweenAlpha.to = 1;
            tweenAlpha.duration = 0.35f;
            tweenAlpha.enabled = true;
            tweenAlpha.PlayForward();
        }

        eventCache_.SetGameObject(gameObject);
        if (isCloseUnderPanel)
        {
            // don't close the base panel
            if (!UIManager.GetInstance().IsBasePanel())
            {
                // Read before this panel pushes itself below, so it is the previous top; closing
                // it waits one frame through DelayCloseUI.
                UIComponent underPanel = UIManager.GetInstance().PeakUIComponent();
                StartCoroutine(DelayCloseUI(underPanel));
            }
        }

        if(isHideUnderPanel)
        {
            if(UIManager.GetInstance().GetUICount() > 0)
            {
                // Each hide happens a frame later; the loop stops after hiding the first panel
                // whose isHideUnderPanel is set.
                foreach (UIComponent ui in UIManager.GetInstance().GetUIStack().Values)
                {
                    StartCoroutine(DelayHideUI(ui));
                    if (ui.isHideUnderPanel)
                        break;
                }
            }
        }

        // Base panels are set rather than pushed; they stand on the stack too, at the lowest depth.
        if (!isBasePanel)
        {
            UIManager.GetInstance().PushUIComponent(this);
        }
        else
        {
            UIManager.GetInstance().SetBasePanel(this);
        }

        // OnPanelStart runs here in Awake, ahead of openAction.Execute, which NextFrameStep
        // starts.
        if (openAction != null)
            openAction.OnPanelStart();

        StartCoroutine(NextFrameStep());
        

        //fix rotation problem
        Vector3 angle = transform.localEulerAngles;
        angle.x = 0;
        transform.localEulerAngles = angle;
    }

    IEnumerator DelayCloseUI(UIComponent panel)
    {
        // Yielding an int makes Unity resume the coroutine one frame later; the null check covers
        // a panel destroyed in the meantime.
        yield return 1;
        if (panel != null)
        {
            panel.End();
            Debug.Log("end the panel");
        }
    }
    
    void OnDestroy(){
    }

    IEnumerator DelayHideUI(UIComponent panel)
    {
        yield return 1;
        if (panel != null)
            panel.Hide();
    }

    public void MoveOut()
    {
        // The guard matters: a second call would record no panels, because they are already
        // disabled, and MoveIn would then re-enable none.
        if(mIsMoveOut)
            return;
        transform.GetComponent<UIPanel>().anchorOffset = true;
        Vector3 pos = transform.position;
        // Parks the panel far off-screen in world space; MoveIn returns it to local (0, 0) and
        // keeps z.
        transform.position = new Vector3(10000, 10000, pos.z);
       UIPanel[] panels = gameObject.GetComponentsInChildren<UIPanel>();
       mEnablePanels.Clear();
       foreach(var panel in panels)
        {
            if(panel.enabled)
            {
                mEnablePanels.Add(panel);
                panel.enabled = false;
            }
        }
        mIsMoveOut = true;
    }

    public void MoveIn()
    {
        Vector3 pos = transform.localPosition;
        transform.GetComponent<UIPanel>().anchorOffset = false;
        transform.localPosition =new Vector3(0, 0, pos.z);
       // Destroyed panels compare equal to null in Unity and are skipped.
       foreach(var panel in mEnablePanels)
        {
            if(panel != null)
            {
                panel.enabled = true;
            }
        }
        mIsMoveOut = false;
    }

    public bool IsMoveOut()
    {
        return mIsMoveOut;
    }

    public virtual void Start()
    {

    }

    // wait for Tween Control
    public IEnumerator NextFrameStep()
    {
        if (openAction != null)
        {
            isInitAniming = true;
            yield return StartCoroutine(openAction.Execute());
            isInitAniming = false;
        }
        else
        {
            // Without openAction, two frames pass before NextFrame.
            yield return 1;
            yield return 1;
        }
        NextFrame();
    }

    public virtual void NextFrame(){
        if(isClose3DUI)
        {
            // While the fade-in tween is still enabled, turning off the 3D camera waits for its
            // finish callback.
            if (isFade)
            {
                if (tweenAlpha.enabled)
                    tweenAlpha.SetOnFinished(Close3DUI);
                else
                    Close3DUI();
            }
            else
            {
                Close3DUI();
            }
        }
        eventCache_.TrigerEvent("NextFrame");
	}

    private void Close3DUI()
    {
        UIManager.GetInstance().Enable3DCamera(false);
    }

    public void DisableTouch()
    {
        HandleEnable(false);
    }

    public void EnableTouch()
    {
        HandleEnable(true);
    }

    protected void HandleEnable(bool isEnable)
    {
        if (!isEnable)
        {
            // Colliders are collected at disable time; enabling later touches only that set, skips
            // destroyed ones, and does nothing if touch was never disabled. Colliders in
            // dontDisableList are left alone both ways.
            boxColliders = transform.GetComponentsInChildren<BoxCollider>();
            foreach (BoxCollider bc in boxColliders)
            {
                if (dontDisableList.Contains(bc))
                    continue;

                bc.enabled = isEnable;
            }
        }
        else
        {
            if (boxColliders != null)
            {
                foreach (BoxCollider bc in boxColliders)
                {
                    if (bc == null)
                        continue;
                    
                    if (dontDisableList.Contains(bc))
                        continue;

                    bc.enabled = isEnable;
                }
            }
        }
    }

    public virtual void OnResume()
    {
		if (isClose3DUI)
			UIManager.GetInstance ().Enable3DCamera (false);
        eventCache_.TrigerEvent("OnResume");
    }
    
    public virtual void End()
    {
        // isClosed_ makes End run once; later calls return at once.
        if(isClosed_) return;
        
        eventCache_.TrigerEvent("End");
        isClosed_ = true;
        // StartCoroutine runs EndImpl up to its first yield right away, so without a closeAction
        // the panel is already popped, and possibly destroyed, by the check below; with one,
        // popping waits for the close animation.
        StartCoroutine(EndImpl());
        EventNotificationCenter.GetInstance().Broadcast("ui_close");
        if (UIManager.GetInstance().IsBasePanel()&&!ConfigFileManager.GetInstance().isLoginOut&&PatientManager.GetInstance().GetLastPatientNum() <= 0&&!SessionManager.GetInstance().GetShowpatientBuyFirst()) {
            DailyReportController.Create();
            // Setting and saving this flag keeps the report from being created again on later
            // closes, as long as GetShowpatientBuyFirst returns it.
            SessionManager.GetInstance().SetShowpatientBuyFirst(true);
            SessionManager.GetInstance().Save();
        }
    }
    
    public bool IsClose()
    {
        return isClosed_;
    }

    public void CloseImmediately(bool isFromCloseAll = false)
    {
        // Pops and destroys at once, without closeAction, fade or the End event.
        UIManager.GetInstance().PopUIComponent(this, isFromCloseAll);
        DestroyImpl();
    }
    
    private IEnumerator EndImpl()
    {
        // The mask component is removed before any close animation plays.
        if (_mMask != null)
            DestroyImmediate(_mMask);

        if (closeAction != null)
        {
            yield return StartCoroutine(closeAction.Execute());
            // Touch stays off for whatever time is left before the panel is destroyed.
            DisableTouch();
        }
		if (isClose3DUI) 
		{
			// Closing a panel that hid the 3D view turns the 3D camera back on before the fade.
			UIManager.GetInstance().Enable3DCamera(true);
			if (isFade) 
			{
				tweenAlpha.SetOnFinished(DestroyImpl);
				tweenAlpha.enabled = true;
				tweenAlpha.PlayReverse();
			}
		} 
		else 
		{
			if (isFade) 
				{
					tweenAlpha.SetOnFinished(DestroyImpl);
					tweenAlpha.enabled = true;
					tweenAlpha.PlayReverse();
				}
		}

        // The panel leaves the stack here while a fade-out may still be playing; in that case
        // DestroyImpl runs later from the tween's finish callback.
        UIManager.GetInstance().PopUIComponent(this);
        if (!isFade)
        {
            DestroyImpl();
        }
        else
        {
            // With a fade, the panels this one hid are restored now instead of waiting for
            // DestroyImpl, which restores them again.
            if (isHideUnderPanel)
            {
                foreach (UIComponent ui in UIManager.GetInstance().GetUIStack().Values)
                {
                    ui.Restore();
                    if (ui.isHideUnderPanel)
                        break;
                }
            }
        }
    }
    
    public void Hide()
    {
        mCacheLayer = LayerMask.LayerToName(gameObject.layer);
        BJUtility.ChangeLayer(gameObject, LAYER_HIDE, true);
    }
    
    public void Restore()
    {
        if (!string.IsNullOrEmpty(mCacheLayer))
        {
            BJUtility.ChangeLayer(gameObject, mCacheLayer, true);
        }
    }
    
    public UIPanel GetPanel()
    {
        return gameObject.GetComponent<UIPanel>();
    }
    
    public void SetDepth(int curDepth)
    {
        // AdjustDepth shifts the depths under this object by curDepth; the root panel's depth is
        // then set to exactly curDepth.
        NGUITools.AdjustDepth(gameObject, curDepth);
        GetPanel().depth = curDepth;
    }

    protected virtual void DestroyImpl()
    {
        eventCache_.TrigerEvent("DestroyImpl");

        if (isHideUnderPanel)
        {
            foreach (UIComponent ui in UIManager.GetInstance().GetUIStack().Values)
            {
                ui.Restore();
                if (ui.isHideUnderPanel)
                    break;
            }
        }
        
        transform.parent = null;
        // Destroy takes effect only at frame end, so detaching and zero scale take the panel out
        // of view at once.
        transform.localScale = new Vector3(0, 0, 0);
        eventCache_.RemoveAllListener();
        // A customDestroy replaces Destroy entirely, and the isUnLoad asset unload is then skipped
        // too.
        if (customDestroy != null)
        {
            customDestroy();
        }
        else
        {
            Destroy(gameObject);
            if (isUnLoad)
            {
                UIManager.GetInstance().UnloadUnusedAssets();
            }
        }
    }

    public bool IsWith3D()
    {
        return isWith3D;
    }

    
    [ContextMenu("Clear Label")]
    public void ClearLabel()
    {
        if (null == gameObject)
        {
            return;
        }
        
        // Passing true includes labels on inactive children.
        UILabel[]  labels = gameObject.GetComponentsInChildren<UILabel>(true);
        if (labels == null)
        {
            return;
        }
        foreach (UILabel l in labels)
        {
            if (l == null)
            {
                continue;
            }
            l.text = string.Empty;
        }
    }
}
