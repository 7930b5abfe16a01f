/*
 * Plays a buff animation under a parent for 1.5 s and then destroys itself. Update counters the
 * parent's horizontal flip so the buff is not shown mirrored.
 */
using UnityEngine;
using UnityEngine.UI;


namespace QuavaNix
{
	public class QuavaNixBuffObj : MonoBehaviour
	{
		public const string GUI_PATH = "QuavaNixObj/Buff";

		public Anim2DController buff;

		public static QuavaNixBuffObj Create(PatientBuffType type, GameObject parent)
		{
			GameObject go = Instantiate(Resources.Load(GUI_PATH)) as GameObject;
			QuavaNixUtility.SetParent(go, parent);

			QuavaNixBuffObj teach = go.GetComponent<QuavaNixBuffObj>();
			teach.Init(type);

			return teach;
		}

		private void Init(PatientBuffType type)
		{
			// Buff states are numbered from 7000 by enum value, so a type with value 2 picks state
			// 7002.
			buff.ChangeState((Anim2DState)(7000 + (int)type));

			Destroy(gameObject, 1.5f);
		}

		private void Update()
		{
			if (transform.parent.localScale.x < 0.0f)
				transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			else
				transform.localScale = Vector3.one;
		}
	}
}
