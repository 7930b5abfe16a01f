/*
 * Pages a scroll view back and forward by whole pages, working out the current page from the
 * MoveTo offset and tweening to the new page's offset.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(UIScrollViewMoveHelper))]
public class UIPageHandler : MonoBehaviour {

	public GameObject container;
	public float time = 0.5f;
	
	private UIScrollViewMoveHelper moveHelper_;
	private int pageItemCount_;
	private float itemSize_;

	private void InitPageItemCount()
	{
		moveHelper_ = gameObject.GetComponent<UIScrollViewMoveHelper>();
		moveHelper_.Init();
		itemSize_ = NGUIUtility.GetItemSize(container);
		// Whole items per page, truncated, e.g. 650 / 100 gives 6.
		pageItemCount_ = (int)(moveHelper_.GetScrollViewSize() / itemSize_);
	}

	public void OnPrePage()
	{
		InitPageItemCount();

		// Example: MoveTo 1200, itemSize 100 and 6 per page give page 2.
		int currentPage = (int)(moveHelper_.MoveTo / itemSize_ / pageItemCount_);
		int prePage = currentPage - 1;
		if(prePage < 0)
		{
			return;
		}
		MoveToPage(prePage);
	}

	public void OnNextPage()
	{
		InitPageItemCount();

		int currentPage = (int)(moveHelper_.MoveTo / itemSize_ / pageItemCount_);
		float itemCount = NGUIUtility.GetListRowCount(container);

		int nextPage = currentPage + 1;
		// E.g. 20 rows of 100 in a 600 view give last page 3; OnNextPage never moves past it.
		int lastPage = (int)(itemCount*itemSize_/moveHelper_.GetScrollViewSize());


		if(nextPage > lastPage)
		{
			return;
		}
		MoveToPage(nextPage);
	}

	private void MoveToPage(int targetPage)
	{
		float offset = targetPage * pageItemCount_ * itemSize_;
		
		DOTween.To(() => {
			    return moveHelper_.MoveTo;
			}, (float r) =>{
			    moveHelper_.MoveTo = r;
			}, offset, time).Play();
		
	}

}
