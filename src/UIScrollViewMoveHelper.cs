/*
 * Reads and sets a scroll view's position along its movement axis as one offset, moving the
 * transform and the panel's clip offset together so NGUI's clipping follows the content.
 */
using UnityEngine;

public class UIScrollViewMoveHelper : MonoBehaviour {

	public UIScrollView scrollView;

	public UIPanel panel;

	private Vector3 initPos;

	private bool initPosSet;

	void Awake()
	{
		Init();
	}

	public void Init()
	{
		if(scrollView == null)
		{
			scrollView = gameObject.GetComponent<UIScrollView>();
		}

		if(panel == null)
		{
			panel = gameObject.GetComponent<UIPanel>();
		}

		// The starting position along the movement axis is recorded once and added to every
		// position set.
		if(!initPosSet && scrollView != null)
		{
			initPosSet = true;
			Vector3 startPos = scrollView.gameObject.transform.localPosition;
			if(scrollView.movement == UIScrollView.Movement.Horizontal)
			{
				initPos.x = startPos.x;
			}
			else if(scrollView.movement == UIScrollView.Movement.Vertical)
			{
				initPos.y = startPos.y;
			}
		}
	}

	public float MoveTo
	{
		get
		{
			Init();
			if(scrollView.movement == UIScrollView.Movement.Horizontal)
			{
				return -panel.clipOffset.x;
			}
			else
			{
				return -panel.clipOffset.y;
			}
		}
		set
		{
			Init();
			scrollView.ResetPosition();
			Vector3 mpos = new Vector3();

			if(scrollView.movement == UIScrollView.Movement.Horizontal)
			{
				mpos.x = value;
				mpos.y = scrollView.gameObject.transform.localPosition.y;
			}
			else if(scrollView.movement == UIScrollView.Movement.Vertical)
			{
				mpos.y = value;
				mpos.x = scrollView.gameObject.transform.localPosition.x;
			}
			mpos.z = scrollView.gameObject.transform.localPosition.z;

			// Example: horizontal, value 300, starting x 20 gives local x 320 and clipOffset.x
			// -300, so the getter returns 300.
			scrollView.gameObject.transform.localPosition = mpos + initPos;
			
			Vector2 co = panel.clipOffset;
			if(scrollView.movement == UIScrollView.Movement.Horizontal)
				co.x = -mpos.x;
			else if(scrollView.movement == UIScrollView.Movement.Vertical)
				co.y = - mpos.y;
			panel.clipOffset = co;
			
			scrollView.UpdateScrollbars(false);
		}
	}

	public float GetScrollViewSize()
	{
		Vector4 clipRegion = panel.finalClipRegion;
		if(scrollView.movement == UIScrollView.Movement.Horizontal)
		{
			// finalClipRegion holds width in z and height in w.
			return clipRegion.z;
		}
		else
			return clipRegion.w;
	}
}
