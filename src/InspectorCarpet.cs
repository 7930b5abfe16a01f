/*
 * Shows one carpet object for the inspector car and, once asked to leave, waits out its Stay
 * animation before removing itself and sending the car away. Create spawns it under the map's
 * under-layer in the Action state. Leave switches to Stay and arms a timer that Update advances.
 * OnDestroy clears the static instance so Create can spawn a new carpet later.
 */
using UnityEngine;

public class InspectorCarpet : MonoBehaviour
{
	public QuavaNix.Anim2DController animCtrl;

	public static InspectorCarpet instance;

	private bool _isStartTime;

	private float _timeCounter;

	private float _targetTime;

	public static void Create()
	{
		if (instance != null)
			return;

		GameObject obj = Instantiate(Resources.Load("QuavaNixObj/Carpet")) as GameObject;
		QuavaNix.QuavaNixUtility.SetParent(obj, QuavaNix.QuavaNixObjManager.instance.underParent.gameObject);
		obj.transform.localPosition = new Vector3(893.0f, -540.0f);

		InspectorCarpet inspectorCarpet = obj.GetComponent<InspectorCarpet>();
		inspectorCarpet.animCtrl.ChangeState(QuavaNix.Anim2DState.Action);

		instance = inspectorCarpet;
	}

	public void Leave()
	{
		animCtrl.ChangeState(QuavaNix.Anim2DState.Stay);

		// The wait is the Stay clip's full length, frame count times frame time: for example, 4
		// intro plus 8 loop frames at 0.1 s gives 1.2 s.
		_targetTime = (animCtrl.GetAnimData(QuavaNix.Anim2DState.Stay).introImage.Count +
			animCtrl.GetAnimData(QuavaNix.Anim2DState.Stay).frameImage.Count) * animCtrl.GetAnimData(QuavaNix.Anim2DState.Stay).frameTime;

		_isStartTime = true;
	}

	private void Update()
	{
		if (_isStartTime)
		{
			if (_timeCounter > _targetTime)
			{
				Destroy(gameObject);
				// Destroy only takes effect at the end of the frame, so the car can still be told
				// to leave here, and the flag stops a second call next frame.
				QuavaNix.InspectorCar.instance.Leave();

				_isStartTime = false;
			}

			_timeCounter += Time.deltaTime;
		}
	}

	private void OnDestroy()
	{
		instance = null;
	}
}
