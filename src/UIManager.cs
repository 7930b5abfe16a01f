/*
 * Keeps a depth-ordered stack of UI components under one anchor object, giving each pushed
 * component an NGUI depth, a Z position and a touch state. uiStack_ is keyed by negated depth, so
 * Values[0] is always the highest, top component. Push and pop move curDepth and currentZ_
 * together and re-evaluate the global event lock through RefreshInterludeCamera. A second sorted
 * map holds mask panels, and only the top mask is shown. ChangeToBattleScene moves components out,
 * records them in mStoreMap and destroys the base panel and every unrecorded child of the anchor;
 * RecoveryMainSceneUI brings the recorded components back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuavaNix;

//UI层级管理，统一管理UI层次脚本
public class UIManager : MonoBehaviour
{
	/// <summary>
	/// Fixed depth for layers from CreateTopLayer, so they draw above stacked components as long as
	/// those stay below 1002.
	/// </summary>
	public const int TOP_DEPTH = 1002;

	/// <summary>
	/// Set in Awake; if more than one UIManager wakes, GetInstance returns the last one.
	/// </summary>
	static UIManager instance_;

	//UI相机管理
	public Camera camera2D;
	public Camera camera3D;

	//用于对杂项内容显示控制，如频率显示等
	public GameObject preFpsObj;

	/// <summary>
	/// Z step added to currentZ_ for each pushed component that uses 3D; with -100, each such
	/// component shifts later ones 100 units along negative Z.
	/// </summary>
	public float incZInterval = -100f;
	public float currentZ_ = 0;//记录当前物体的深度
	/// <summary>
	/// With startDepth -5 and depthAdded 10, the base panel gets depth 5 and successive pushes get
	/// 15, 25 and so on.
	/// </summary>
	public int depthAdded = 10;
	public int startDepth  = -5;
	/// <summary>
	/// Depth of the most recently pushed component; a pop of the top resets it to the new top's
	/// panel depth, or to startDepth when the stack is empty.
	/// </summary>
	public int curDepth ;
	//UI标准列表
	SortedList<int, UIComponent> uiStack_ = new SortedList<int, UIComponent>();

	/// <summary>
	/// GameObjects kept across a battle: RemoveAllUI spares anchor children in this map, and
	/// DestroyMaskLayer leaves a stored mask transparent.
	/// </summary>
	private Dictionary<GameObject, bool> mStoreMap = new Dictionary<GameObject, bool>(GameObjectComparer.Default);

	//遮罩层管理
	public SortedList<int, UIPanel> maskSortMap_ = new SortedList<int, UIPanel>();
	public string basePanelName;
	//是否为基础窗体，作为背景存在
	public UIComponent mBasePanel = null;

	/// <summary>
	/// Mask objects in creation order; CheckMaskBG enables the UITexture only on the last one.
	/// </summary>
	private List<GameObject> maskObjs = null;

	public virtual void Awake()
	{
		curDepth = startDepth;

		instance_ = this;
		if(PlatformMetaData.Instance.isDebugMode && preFpsObj != null)
		{
			NGUITools.AddChild(GetUIAnchor(), preFpsObj);
		}

		// The instantiated panel is only parented here; mBasePanel is assigned by SetBasePanel.
		if(!string.IsNullOrEmpty(basePanelName))
		{
			GameObject panel = Instantiate(Resources.Load(basePanelName)) as GameObject;
			NGUIUtility.SetParent(panel, GetUIAnchor());
		}
		RefreshInterludeCamera();
	}

	public static UIManager GetInstance()
	{
		return instance_;
	}

	public static bool HasInstance()
	{
		return instance_ != null;
	}

	public GameObject GetUIAnchor()
	{
		return gameObject;
	}

	public virtual void EnableFirstTouch(bool isEnable)
	{

	}

	public virtual UIComponent GetLastUIComponent()
	{
		// Because keys are negated depths, Values[1] is the component directly beneath the top.
		if(uiStack_.Count >= 2)
			return uiStack_.Values[1];
		
		return null;
	}


	public virtual int GetUICount()
	{
		return uiStack_.Count;
	}

	//控制所有Panel是否显示，除了excep
	public void EnbaleAllPanel(bool flag, UIComponent excep = null)
	{
		// Closed components and excep are skipped; every other component moves in or out, and the
		// lock is refreshed afterwards.
		foreach (UIComponent ui in uiStack_.Values)
		{
			if( ui != excep )
			{
				if(ui.IsClose())
				{
					continue;
				}

				if(flag == true)
					ui.MoveIn();
				else
					ui.MoveOut();
			}
		}
		RefreshInterludeCamera();
	}

	public void EnbaleAllPanelActive(bool flag, UIComponent excep = null)
	{
		foreach (UIComponent ui in uiStack_.Values)
		{
			if( ui != excep )
			{
				if(ui.IsClose())
				{
					continue;
				}
				ui.gameObject.SetActive(flag);
			}
		}
		RefreshInterludeCamera();
	}

	public void EnableAllMaskPanel(bool flag)
	{
		int count = maskSortMap_.Count;
		for (int i = 0; i < count; i ++ )
		{
			UIPanel maskPanel = maskSortMap_.Values[i];
			maskPanel.gameObject.SetActive(flag);
		}
	}
	
	private void HidePrePanel()
	{
		UIComponent preUI = GetLastUIComponent();
		if(preUI != null)
		{
			preUI.gameObject.SetActive(false);
		}
	}
	
	private void ShowPrePanel()
	{
		UIComponent preUI = PeakUIComponent();
		if(preUI != null)
		{
			preUI.gameObject.SetActive(true);
		}
	}

	//关闭所有UI
	public void CloseAllUI(bool isExceptBasePanel = false, bool isIncludeActive = true)
	{
		// Iterates a copy, so changes to uiStack_ made while closing cannot break the enumeration.
		UIComponent[] listUiStack = new UIComponent[uiStack_.Count];
		uiStack_.Values.CopyTo(listUiStack, 0);
		foreach (UIComponent ui in listUiStack)
		{
			if (ui == null)
				continue;
			if(ui == mBasePanel)
			{
				continue;
			}
			// With isIncludeActive false, components whose UIPanel is disabled stay open.
			if(!isIncludeActive)
			{
				if(!ui.gameObject.GetComponent<UIPanel>().enabled)
				{
					continue;
				}
			}

			ui.CloseImmediately(true);
		}
		// The base panel is skipped in the loop and handled here: it is closed and cleared unless
		// isExceptBasePanel is set, or isIncludeActive is false and its UIPanel is disabled.
		if ( mBasePanel != null)
		{
			if(!isExceptBasePanel)
			{
				if(isIncludeActive || mBasePanel.gameObject.GetComponent<UIPanel>().enabled)
				{
					mBasePanel.CloseImmediately(true);
	        		mBasePanel = null;
				}
				GetInstance().RefreshInterludeCamera();
			}
			else
			{
				GetInstance().RefreshInterludeCamera();
			}
		}
	}

	//设置基础界面图层
	public void ResetBasePanelLayer()
	{
		if(mBasePanel != null)
		{
			BJUtility.ChangeLayer(mBasePanel.gameObject, "GUI", true);
		}
		else
		{
			// Without a base panel, a coroutine on GameManager retries each frame; mSetLayerUpdate
			// stops a second one from starting.
			if(!mSetLayerUpdate)
			{
				GameManager.GetInstance().StartCoroutine(SetBasePanelLayer());
			}
		}
	}
	private bool mSetLayerUpdate = false;

	/// <summary>
	/// Runs every frame while mSetLayerUpdate stays true and reapplies the GUI layer whenever
	/// mBasePanel is set.
	/// </summary>
	private IEnumerator SetBasePanelLayer()
	{
		mSetLayerUpdate = true;
		while(true)
		{
			yield return 0;
			if(mBasePanel != null)
			{
				BJUtility.ChangeLayer(mBasePanel.gameObject, "GUI", true);
			}

			if(!mSetLayerUpdate)
				break;
		}
	}
	
	public UIComponent PeakUIComponent()
	{
		if(uiStack_.Count >0)
			return uiStack_.Values[0];
		return null;
	}

	//压入当前ui组件
	public void PushUIComponent(UIComponent uiComponnent)
	{
		uiComponnent.transform.SetParent(GetUIAnchor().transform);
		uiComponnent.transform.localScale = new Vector3(1,1,1);
		// Example: curDepth 5 becomes 15, and key -15 sorts before -5, so this component becomes
		// the top. SortedList.Add rejects a key already present, so two components must never
		// share a depth.
		curDepth += depthAdded;
		uiComponnent.SetDepth(curDepth);
		// Runs before Add, so the previous top loses touch and the new component does not.
		DisableTopTouch();
		uiStack_.Add(-curDepth, uiComponnent);
		Vector3 pos = uiComponnent.transform.localPosition;
		pos.z = currentZ_;
		uiComponnent.transform.localPosition = new Vector3(0,0,currentZ_);
		// Z grows only after placing, so this component stays at the old currentZ_ and later ones
		// move one incZInterval further.
		if(uiComponnent.IsWith3D())
			IncCurrentZ();

		// After Add, GetLastUIComponent returns the previous top, which is the panel hidden here.
		if(uiComponnent.isCanHidePanel)
			HidePrePanel();
		
		// With more than one component stacked, 3D raycasts are switched off; PopUIComponent turns
		// them back on at one or fewer.
		if(camera3D != null && uiStack_.Count > 1 && camera3D.gameObject.GetComponent<ScreenRaycaster>() != null)
		{
			camera3D.gameObject.GetComponent<ScreenRaycaster>().ActiveRay = false;
		}

		EventNotificationCenter.GetInstance().Broadcast("ui_record_finish");

		RefreshInterludeCamera();
	}

	private void DisableTopTouch()
	{
		UIComponent ui = PeakUIComponent();
		if(ui != null)
			ui.DisableTouch();
	}

	//SortedList的Keys为-curDepth
	//SortedList的Values值为Panel子节点Script.UIComponent组件
	//调用uiStack_.Values[index]得到Panel上的Script.UIComponent组件
	public SortedList<int, UIComponent> GetUIStack()
	{
		return uiStack_;
	}

	public SortedList<int, UIPanel> GetUIMaskPanels()
	{
		return maskSortMap_;
	}

	//打开关闭基本窗口
	public void EnableBasePanel(bool isActive)
	{
		if ( mBasePanel != null) mBasePanel.gameObject.SetActive(isActive);
	}

	//判断是否打开中
	public bool IsOpenBasePanel()
	{
		if (mBasePanel != null)
			return mBasePanel.gameObject.active;

		return false;
	}

	//是否为基础窗口
	private bool IsBasePanel(UIComponent uiPanel)
	{
		return (mBasePanel == uiPanel);
	}

	public bool IsBasePanel()
	{
		UIComponent uiPanel = PeakUIComponent();
		if(uiPanel == null)
			return true;

		return IsBasePanel(uiPanel);
	}

	//判断当前面板是否为栈顶界面
	public bool isTopPanel(UIComponent panel)
	{
		if(LoadCloudController.Instance != null || LoadingMaskLayerController.Instance != null)
			return false;

		UIComponent topPanel = PeakUIComponent();
		if(topPanel == null)
			return true;
		
		return topPanel == panel;
	}

	//进入战斗场景前卸载多余界面
	public void ChangeToBattleScene()
	{
		mStoreMap.Clear();
		int len = uiStack_.Count;
		for (int i = 0; i < len; ++i)
		{
			// Walks from the bottom (lowest depth) upward. Non-base components move out and are
			// recorded; the base panel is removed from the stack and destroyed.
			UIComponent uiPanel = uiStack_.Values[len - i - 1];
			if (!IsBasePanel(uiPanel))
			{
				uiPanel.MoveOut();
				mStoreMap[uiPanel.gameObject] = true;
			} else
			{
				RemoveStackElement(uiPanel);
				Destroy(uiPanel.gameObject);
			}
		}
		len = maskSortMap_.Count;
		for (int i = 0; i < len; ++i)
		{
			UIPanel panel = maskSortMap_.Values[i];
			mStoreMap[panel.gameObject] = true;
			// Only the top mask, at index 0, becomes transparent; RecoveryMainSceneUI restores its
			// alpha.
			if(i == 0) panel.alpha = 0;
		}
		RemoveAllUI ();
	}

	public void RemoveAllUI()
	{
		// Unity's Destroy takes effect at the end of the frame, so childCount and the child
		// indices stay stable during this loop.
		for (int i = 0; i < GetUIAnchor().transform.childCount; ++i) {
			Transform tran = GetUIAnchor().transform.GetChild(i);
			if (!mStoreMap.ContainsKey(tran.gameObject))
			{
				Destroy (tran.gameObject);
			} 
		}
	}

	//压入基础窗口
	public void SetBasePanel(UIComponent uiComponnent)
	{
		uiComponnent.transform.SetParent(GetUIAnchor().transform);
		uiComponnent.transform.localScale = new Vector3(1,1,1);
		// Always startDepth + depthAdded (5 by default); curDepth advances only while it is below
		// that, e.g. -5 becomes 5, so the next push gets 15.
		int depth = startDepth + depthAdded;
		uiComponnent.SetDepth(depth);
		mBasePanel = uiComponnent;
		uiStack_.Add(-depth, uiComponnent);
		uiComponnent.transform.localPosition = new Vector3(0,0,0);
		if(depth > curDepth)
		{
			curDepth += depthAdded;
		}

		RefreshInterludeCamera();
	}
	
	//从战斗场景返回主場景时恢复被卸载的界面
	public void RecoveryMainSceneUI()
	{
		int len = uiStack_.Count;
		for (int i = 0; i < len; ++i)
		{
			UIComponent uiPanel = uiStack_.Values[len - i - 1];
			if (uiPanel.IsMoveOut())
			{
				uiPanel.MoveIn();
			}
		}
		if (maskSortMap_.Count != 0)
		{
			UIPanel panel = maskSortMap_.Values[0];
			panel.alpha = 1;
		}
		mStoreMap.Clear();
		EventNotificationCenter.GetInstance().Broadcast("recovery_ui_in_battle");
		// After moving back in, every component except the top (index 0) loses touch again.
		for (int i = 1; i < len; ++ i )
		{
			UIComponent uiPanel = uiStack_.Values[i];
			uiPanel.DisableTouch();
		}
		
		RefreshInterludeCamera();
	}

	/// <summary>
	/// Linear search by reference; a component not in the stack leaves it unchanged.
	/// </summary>
	private void RemoveStackElement(UIComponent removeUI)
	{
		int index = -1;
		for (int i = 0; i < uiStack_.Count; ++i)
		{
			if (uiStack_.Values[i] == removeUI)
			{
				index = i;
				break;
			}
		}
		
		if (index == -1)
		{
			return;
		}
		
		uiStack_.RemoveAt(index);
	}

	public virtual void PopUIComponent(UIComponent removeUI, bool isFromCloseAll = false)
	{
		if(!uiStack_.ContainsValue(removeUI))
		{
			return;
		}

		UIComponent peakUI = PeakUIComponent();
		RemoveStackElement(removeUI);
		// Only removing the top restores Z, shows the hidden previous panel and hands touch and
		// curDepth to the new top; removing a lower component just drops it.
		if (peakUI == removeUI)
		{
			if(peakUI.IsWith3D())
				DecCurrentZ();
			
			if(peakUI.isCanHidePanel)
				ShowPrePanel();

			peakUI = PeakUIComponent();
			if(peakUI != null)
			{
				peakUI.EnableTouch();
				peakUI.OnResume();
				curDepth = peakUI.GetPanel().depth;
			}
			else
			{
				curDepth = startDepth;
			}
		}
		
		if(camera3D != null && uiStack_.Count <= 1 && camera3D.gameObject.GetComponent<ScreenRaycaster>() != null)
		{
			camera3D.gameObject.GetComponent<ScreenRaycaster>().ActiveRay = true;
		}

		// CloseAllUI passes true and refreshes once itself.
		if(!isFromCloseAll)
			RefreshInterludeCamera();
	}

	//刷新地图事件锁定状态
	public void RefreshInterludeCamera()
	{
		// The global event lock is on only while a base panel exists and another component is on
		// top.
		if(PeakUIComponent() != null && PeakUIComponent() != mBasePanel && mBasePanel != null)
		{
			QuavaNixEventListener.allEventLocker = true;
		}
		else
		{
			QuavaNixEventListener.allEventLocker = false;
		}
	}

	//创建顶层界面up
	public virtual bool CreateTopLayer(Transform topLayer)
	{
		// Returns false and leaves topLayer unparented when camera2D is null.
		if(camera2D == null)
		{
			return false;
		}
		
		topLayer.SetParent(GetUIAnchor().transform);
		topLayer.localScale = new Vector3(1,1,1);
		NGUITools.AdjustDepth(topLayer.gameObject, UIManager.TOP_DEPTH);
		topLayer.GetComponent<UIPanel>().depth = UIManager.TOP_DEPTH;
		Vector3 pos = topLayer.localPosition;
		pos.z = currentZ_;
		topLayer.localPosition = new Vector3(0,0,currentZ_);
		return true;
	}

	//创建正常界面
	public void CreateUI(GameObject go)
	{
		go.transform.SetParent(GetUIAnchor().transform);
		go.transform.localScale = new Vector3(1,1,1);
		// Gets the depth the next push would get, but is not added to uiStack_ and does not
		// advance curDepth.
		go.GetComponent<UIPanel>().depth = curDepth + depthAdded;
		Vector3 pos = go.transform.localPosition;
		pos.z = currentZ_;
		go.transform.localPosition = new Vector3(0,0,currentZ_);
	}

	public void CreateUpperLayer(GameObject panelObj, Vector3 worldPos)
	{
		panelObj.transform.SetParent(GetUIAnchor().transform);
		panelObj.transform.localScale = new Vector3(1,1,1);
		// Placed at worldPos, then its local Z is replaced by one step beyond currentZ_.
		float z = currentZ_ + incZInterval;
		int depth = curDepth + depthAdded;
		panelObj.GetComponent<UIPanel>().depth = depth;
		panelObj.transform.position = worldPos;
		var pos = panelObj.transform.localPosition;
		pos.z = z;
		panelObj.transform.localPosition = pos;
	}

	//压入遮罩
	private UIPanel PushMaskLayer(int depth, GameObject maskObj)
	{
		maskObj.transform.SetParent(GetUIAnchor().transform);
		maskObj.transform.localScale = Vector3.one;
		UIPanel panel = maskObj.GetComponent<UIPanel>();
		panel.depth = depth;
		// Keys are negated depths as in uiStack_, so Values[0] is the highest mask.
		maskSortMap_.Add(-depth, panel);
		BJDebug.Log("depth is " + depth);

		// A new top mask becomes visible and the previous top turns transparent a frame later; a
		// new mask below the top stays transparent. A lone mask keeps the prefab's alpha.
		if (maskSortMap_.Count > 1)
		{
			UIPanel topPanel = maskSortMap_.Values[0];
			BJDebug.Log("depth is " + topPanel.depth);
			if (topPanel == panel)
			{
				panel.alpha = 1;
				UIPanel closePanel = maskSortMap_.Values[1];
				StartCoroutine(DelayCloseUI(closePanel));
				BJDebug.Log("mask panel is top");
			}
			else
			{
				BJDebug.Log("mask panel is not top");
				panel.alpha = 0;
			}
		}
		UIComponent topUi = PeakUIComponent();
		var pos = maskObj.transform.localPosition;
		pos.z = pos.z + 6f;
		// Takes the Z of the current top component, so at least one component must be on uiStack_.
		maskObj.transform.localPosition = new Vector3(0, 0, topUi.transform.localPosition.z);
		return panel;
	}

	public virtual UIPanel CreateMaskLayer(UIPanel associatedPanel)
	{
		// The mask sits one depth below its panel, e.g. panel depth 15 gives mask depth 14 under
		// key -14; a second mask at the same depth is refused with null.
		int maskDepth = associatedPanel.depth - 1;
		if (maskSortMap_.ContainsKey(-maskDepth))
		{
			BJDebug.LogError("the same depth of mask layer");
			return null;
		}

		if (maskObjs == null)
			maskObjs = new List<GameObject>();

		GameObject maskObj = Instantiate(Resources.Load("GUI/Base/MaskPanel")) as GameObject;

		maskObjs.Add(maskObj);

		CheckMaskBG();

		return PushMaskLayer(maskDepth, maskObj);
	}

	private void CheckMaskBG()
	{
		for (int i = 0; i < maskObjs.Count; i++)
		{
			// Only the newest mask keeps its UITexture, so stacked masks show a single background.
			maskObjs[i].GetComponentInChildren<UITexture>().enabled = i == (maskObjs.Count - 1);
		}
	}

	private void RemoveMask(GameObject mask)
	{
		if (maskObjs.Contains(mask))
			maskObjs.Remove(mask);

		CheckMaskBG();
	}

	private IEnumerator DelayCloseUI(UIPanel panel)
	{
		yield return 1;
		panel.alpha = 0;
	}

	private IEnumerator DelayDestroyUI(UIPanel panel)
	{
		yield return 1;
		if (panel != null)
		{
			Destroy(panel.gameObject);
		}
	}

	public virtual void DestroyMaskLayer(UIPanel maskPanel)
	{
		if (maskPanel == null)
		{
			return;
		}

		RemoveMask(maskPanel.gameObject);

		if (maskSortMap_.Count <= 0)
		{
			return;
		}

		// The top is read before removal to tell whether the removed mask was the visible one;
		// removal uses the depth key, so the mask's depth must not change after it is pushed.
		UIPanel topPanel = maskSortMap_.Values[0];
		maskSortMap_.Remove(-maskPanel.depth);
		if (topPanel == maskPanel && maskSortMap_.Count > 0)
		{
			topPanel = maskSortMap_.Values[0];
			// The new top is revealed unless it was stored for battle, where it stays transparent.
			if (!mStoreMap.ContainsKey(topPanel.gameObject))
			{
				topPanel.alpha = 1;
			}
		}
		// Destruction waits a frame and is only scheduled while this object is active.
		if (gameObject != null && gameObject.active)
		{
			StartCoroutine(DelayDestroyUI(maskPanel));
		}
	}

	public void Enable3DCamera(bool enable)
	{
		if (camera3D != null)
		{
			// Either branch leaves camera3D.enabled equal to enable.
			if (camera3D.enabled == true && enable == false)
			{
                camera3D.enabled = false;
			}
			else
			{
				camera3D.enabled = enable;
			}
		}
	}

	public float GetMaxWorldZ()
	{
		return camera2D.nearClipPlane + 0.2f;
	}

	private IEnumerator DelayClose3DCamera()
	{
		yield return 1;
		if (camera3D != null)
        {
            camera3D.enabled = false;
        }
	}

	public void EnableScreens(bool isEnable)
	{
		for(int i = 0; i< uiStack_.Count;++i)
		{
			UIComponent uiUnit = uiStack_.Values[i];
			uiUnit.gameObject.SetActive(isEnable);
		}
	}

	public Vector3 ToNGUIPoint(Vector3 p)
	{
		// Projects a world point through the 3D camera into screen space and back out through
		// camera2D; the screen point's z carries the depth into ScreenToWorldPoint.
		if(camera3D != null)
			return camera2D.ScreenToWorldPoint(camera3D.WorldToScreenPoint(p));
		else
			return camera2D.ScreenToWorldPoint(camera2D.WorldToScreenPoint(p));
	}

	public float GetCurrentZ()
	{
		return currentZ_;
	}

	private void IncCurrentZ()
	{
		currentZ_ += incZInterval;
	}

	private void DecCurrentZ()
	{
		currentZ_ -= incZInterval;
	}

	public void UnloadUnusedAssets()
	{
		StartCoroutine(UnloadUnusedAssetsCallback());
	}
	private IEnumerator UnloadUnusedAssetsCallback()
	{
		// In a Unity coroutine, yielding a number waits one frame, so unloading assets and the
		// managed collection run on separate frames.
		yield return 2;
		Resources.UnloadUnusedAssets();
		yield return 2;
		System.GC.Collect();
		BJDebug.LogCG("[UIManager] UnloadUnusedAssets end");
		yield return 1;
	}
}
