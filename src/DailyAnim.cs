using UnityEngine;
using DG.Tweening;

/// <summary>
/// Draws attention to a main UI button: while switched on, it shakes once every few seconds.
/// </summary>
public class DailyAnim : MonoBehaviour
{
	private const float INTERVAL = 5f;
	private const float SHAKE_TIME = 0.5f;

	private bool mIsOn;
	private float mTimer;

	public void SetAnimSwitch(bool isOn)
	{
		mIsOn = isOn;
		mTimer = 0;
		if (!isOn)
		{
			DOTween.Kill(transform, false);
			transform.localRotation = Quaternion.identity;
		}
	}

	private void Update()
	{
		if (!mIsOn)
		{
			return;
		}
		mTimer += Time.deltaTime;
		if (mTimer >= INTERVAL)
		{
			mTimer = 0;
			transform.DOPunchRotation(new Vector3(0, 0, 15), SHAKE_TIME, 10, 1);
		}
	}
}
