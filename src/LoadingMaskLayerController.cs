/*
 * Reference-counted loading overlay: LoadingMaskAdd creates the mask on first use and increments
 * the count, and LoadingMaskReduce decrements it. When the count reaches zero the mask is
 * destroyed and first touch is re-enabled. The panel stays almost transparent for lazyShowTime
 * seconds after Start, so short loads do not flash it.
 */
using UnityEngine;

public class LoadingMaskLayerController : MonoBehaviour 
{
	public static LoadingMaskLayerController Instance { get; private set; }

	private float curTime_;	
	private float originAlpha;
	private UIPanel panel_;

	public float lazyShowTime = 1f;
	public Transform img;
    private int count;

    public static void LoadingMaskAdd()
    {
		if (Instance == null)
		{
			Create ();		
		}
      Instance.AddCount();
    }

	public static void LoadingMaskReduce()
	{
        if (Instance == null)
        {
            return;
        }
		Instance.ReduceCount();
	}

	private static void Create()
	{
		var prefab_ = Resources.Load("Prefab/LoadingMaskLayer") as GameObject;
		GameObject go_ = Object.Instantiate(prefab_) as GameObject;
		Instance = go_.GetComponent<LoadingMaskLayerController>();

		UIManager.GetInstance().CreateTopLayer(Instance.transform);
		UIManager.GetInstance().EnableFirstTouch(false);
	}

    private void AddCount()
    {
        count++;
    }

    private void ReduceCount()
    {
        count--;
		// Example: two Adds then one Reduce leave count 1 and the mask stays; a second Reduce ends
		// it.
		if (count <= 0)
        {
            End();
        }
    }

	void Start() 
	{
		panel_ = gameObject.GetComponent<UIPanel>();
		panel_.sortingOrder = 3;
		
		curTime_ = 0;
		originAlpha = panel_.alpha;
		panel_.alpha = 0.01f;
	}
	
	void Update() 
	{
		curTime_ += Time.deltaTime;
		if (curTime_ < lazyShowTime)
		{
			return;
		}
		
		panel_.alpha = originAlpha;    
	}

	private void End()
	{
		// Cleared first so the next LoadingMaskAdd creates a new mask.
		Instance = null;
		transform.parent = null;
		GameObject.DestroyImmediate(gameObject);
		UIManager.GetInstance ().EnableFirstTouch (true);
	}
}
