/*
 * Scrolls a list so a given item index lands near the middle of the view, clamping at both ends,
 * either at once or with a DOTween tween on UIScrollViewMoveHelper.MoveTo. Item size and row count
 * are measured again on every call unless isUseItemSize keeps the inspector values.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(UIScrollViewMoveHelper))]
public class UIMoveToItemAction : MonoBehaviour {

	public GameObject container;
	public bool isUseItemSize = false;
	public float itemSize = 0;
	public float time = 0.5f;

	public float pageItemCount_ = 0;
	public int listCount_;

	private float initOffest = 0;

	private UIScrollViewMoveHelper moveHelper_;

	private void Init()
	{
		if(isUseItemSize)
		{
			InitPageItemCount();
			return;
		}

		if(container == null)
		{
			// Defaults to the first child.
			container = this.transform.GetChild(0).gameObject;
		}

		itemSize = NGUIUtility.GetItemSize(container);
		listCount_ = NGUIUtility.GetListRowCount(container);
		BJDebug.Log("list Count is " + listCount_);
		InitPageItemCount();
	}

	private void InitPageItemCount()
	{
		moveHelper_ = gameObject.GetComponent<UIScrollViewMoveHelper>();
		moveHelper_.Init();
		pageItemCount_ = moveHelper_.GetScrollViewSize() / itemSize;
	}

	public void SetInitOffest(float val)
	{
		initOffest = val;
	}

	public void MoveToIndex(int itemIndex, bool isNoAnim = false, int dir = 1)
	{
		Init();
		float offset = 0;
		// pageItemCount_ is view size / item size, e.g. 600 / 100 = 6. Indexes below half a page
		// (3) scroll back to the start.
		if(itemIndex < pageItemCount_/2)
		{
			offset = 0;
			itemIndex = 1;
		}
		else if(itemIndex > listCount_ - pageItemCount_/2)
		{
			// Clamps near the end, e.g. with 20 rows and 6 per page any index above 17 becomes 18.
			itemIndex = (int)(listCount_ - pageItemCount_/2) + 1;
		}

		UIScrollView scorllView = moveHelper_.scrollView;
		// itemIndex 1 gives offset 0; with itemSize 100, index 10 gives 900, then initOffest is
		// added and dir sets the sign.
		offset = itemSize * (itemIndex - 1) * dir;
		offset += initOffest;

		if(isNoAnim)
		{
			moveHelper_.MoveTo = offset;
		}
		else
		{
			DOTween.To(() => {
				return moveHelper_.MoveTo;
			}, (float r) =>{
				moveHelper_.MoveTo = r;
			}, offset, time);
		}
	}
}
