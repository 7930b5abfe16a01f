/*
 * Gives the panel on this object a mask layer from UIManager, dimmed or almost invisible depending
 * on IsTransparent, which closes the window when clicked if ClickEnd is set. The mask is destroyed
 * along with the object. The guide background is hidden while the window is open and shown again
 * on destroy.
 */
using UnityEngine;


[RequireComponent(typeof(UIComponent))]
public class MaskLayerProducer : MonoBehaviour 
{
	private UIPanel associatedPanel;
	public bool ClickEnd;
	public bool IsTransparent;
	private UIPanel maskPanel1_;
    public UIEventListener.VoidDelegate mCloseDel = null;

	void Awake() 
	{
        mCloseDel = null;

		if (associatedPanel == null)
		{
			associatedPanel = this.gameObject.GetComponent<UIPanel>();
		}
		maskPanel1_ = UIManager.GetInstance().CreateMaskLayer(associatedPanel);
		UITexture maskTexture_ = maskPanel1_.gameObject.GetComponentInChildren<UITexture>();
		
		// IsTransparent and ClickEnd are read only here in Awake, so they must be set before the
		// object wakes.
		maskTexture_.alpha = IsTransparent ? 0.003921569f : 0.5f;

        // 是否点击关闭界面
		if (ClickEnd)
		{
            UIEventListener.Get(maskPanel1_.transform.GetChild(0).gameObject).onClick = Close;
		}
	}

	void Start()
	{
		if (GuidePanelController.GetInstance() != null && GuideManager.GetInstance().OpenUIEvent)
		{
			GuidePanelController.GetInstance ().ActiveBG (false);
		}
	}
	
    void Close(GameObject go)
	{
		// Clicks are ignored during a guide; otherwise mCloseDel runs before the UIComponent ends.
		// Awake clears mCloseDel, so it must be assigned afterwards.
		if (GuideManager.GetInstance().IsGuiding())
        {
            return;
        }

        UIComponent comp_ = this.transform.GetComponent<UIComponent>();
        if (comp_)
        {
            // 执行传下来的回调
            if (mCloseDel != null)
                mCloseDel(gameObject);
            comp_.End();
        }
	}
	
	void OnDestroy()
	{
		if (maskPanel1_ != null)
		{
			maskPanel1_.alpha = 0;
			UIManager.GetInstance().DestroyMaskLayer(maskPanel1_);
		}

		if (GuidePanelController.GetInstance() != null)
        {
			GuidePanelController.GetInstance().ActiveBG(true);
        }
	}
}
