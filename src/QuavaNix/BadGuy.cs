/*
 * A patient that can drop fire. Its info object is a BadManInfo, and a badge counts down the
 * remaining fire time. ThrowFire places a Fire object on the patient's own grid cell, sets it to
 * Down, and broadcasts a pointer message.
 */
using UnityEngine.UI;
using UnityEngine;
using BehaviorTree;

namespace QuavaNix
{
	public class BadGuy : QuavaNixPatient
	{
		public GameObject fireObj;
		public Text fireTime;

		public BadGuy ()
		{

		}

		public override PatientInfo InitMyInfo (IsOtherPatient isOther, SpecialPatientInfo specialInfo)
		{
			BadManInfo data = new BadManInfo (this, isOther, specialInfo);
			this.data = data;
			return this.data;
		}

		/// <summary>
		/// The badge shows only for a positive time. For example, 3 shows "3", while 0 or less
		/// hides the badge.
		/// </summary>
		public void RegisterFireTime (int time)
		{
			if (time >= 1) {
				fireObj.SetActive (true);
				fireTime.text = time.ToString ();
            } else {
				fireObj.SetActive (false);
			}
		}

		//甩火起效用
		public void ThrowFire ()
		{
			//创建火焰
			QuavaNixObj obj = QuavaNixUtility.CreateObj ("Building/"+16001, QuavaNixObjManager.instance.objParent, (Vector2)gridPos);
			// Making the fire the first sibling draws it behind the other objects under the same
			// parent.
			obj.rectTransform.SetAsFirstSibling ();
			obj.name = QuavaNixObjType.Fire.ToString ();
			Fire fire = (Fire)obj;
			((Fire)fire).data = ((Fire)fire).InitMyInfo ();
			((Fire)fire).data.UpdateState (QuavaNixObjState.Down);
			EventNotificationCenter.GetInstance ().Broadcast<int> ("show_point_out",3);

		}

		public override void OnGridPosUpdate ()
		{
		}

		protected override void UpdateOperate ()
		{
			base.UpdateOperate ();
			if (fireObj) {
				// A negative x scale means the patient is mirrored. Giving the badge a -1 x scale
				// flips it back so it faces the normal way.
				if (transform.localScale.x < 0) {
					fireObj.transform.localScale = new Vector3 (-1, 1, 1);
				} else {
					fireObj.transform.localScale = Vector3.one;
				}
			}
		}
	}
}
