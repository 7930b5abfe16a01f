/*
 * Keeps the notification list: one item per open alert, counted on a tip badge, with alerts
 * grouped in mColons by event type and then by an id string. Create methods add an item only when
 * HadSame finds no live item under the same keys. Event listeners and the msg_center_destroy
 * broadcast remove items through RemoveChild, which looks them up by the same keys. Init must run
 * first: it sets the instance that GetInstance returns, hides the panel, subscribes to the events
 * and builds the special patient alerts. OnDestroy drops the same subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using QuavaNix;

public class MsgPanelController : MonoBehaviour
{

	/// <summary>
	/// Assigned only in Init, so GetInstance returns null until Init has run.
	/// </summary>
	private static MsgPanelController instance;

	public GameObject mChild;
	public GameObject mTip;
	public UILabel mTipNum;
	public UIGrid mParent;

	/// <summary>
	/// Number of live list items. AddChild raises it, while RemoveChild and ClearInvalidItem lower
	/// it only when they find an entry, and CheckTip shows it on the badge.
	/// </summary>
	int childCount;

	int mConfigId;
	/// <summary>
	/// Holds the patient from the most recent CreateOther call, even when that call created no
	/// item.
	/// </summary>
	private QuavaNixPatient mPatientInfo;

	string ScienceKey;
	int thankIndex;

	/// <summary>
	/// Outer key is a MsgEvent type. Inner key is a building id, "scienceId_level", a clerk uId, a
	/// notice id, a thief uId, a running thank index or a patient config id, depending on the type.
	/// </summary>
	Dictionary<string, Dictionary<string, MsgItemControl>> mColons = new Dictionary<string, Dictionary<string, MsgItemControl>> ();

	public static MsgPanelController GetInstance ()
	{
		return instance;
	}

	private bool hasMsgTip {
		get {
			return childCount > 0;
		}
	}

	/// <summary>
	/// Hides the panel, the tip and the parent of the item template before any item exists. The
	/// special patient items are then created through AddChild.
	/// </summary>
	public void Init ()
	{
		instance = this;

		mTip.SetActive (false);

		gameObject.SetActive (false);

		mChild.transform.parent.gameObject.SetActive (false);

		EventNotificationCenter.GetInstance ().AddListener<string, string> ("msg_center_destroy", RemoveChild);
		EventNotificationCenter.GetInstance ().AddListener<ClerkInfo> ("prize_person", CallResignaction);
		EventNotificationCenter.GetInstance ().AddListener<ClerkInfo> ("fire_person", CallResignaction);
		EventNotificationCenter.GetInstance ().AddListener<QuavaNixPatient> ("overview_leave", CallLeave);
		EventNotificationCenter.GetInstance ().AddListener<QuavaNixPatient> ("overview_dead", CallLeave);
		EventNotificationCenter.GetInstance ().AddListener<QuavaNixPatient> ("overview_cure_success", CallLeave);
		EventNotificationCenter.GetInstance ().AddListener<QuavaNixPatient> ("overview_kick_out", CallLeave);
		EventNotificationCenter.GetInstance ().AddListener<QuavaNixPatient> (SceneEvent.OTHER_DELETE_PATIENT, CallLeave);
		EventNotificationCenter.GetInstance ().AddListener<QuavaNixPatient> ("kick_out_patient", CallPatient);
		EventNotificationCenter.GetInstance ().AddListener<BuildingConfig> ("compelete_build", CallBuild);
		EventNotificationCenter.GetInstance ().AddListener<int, int> ("study_science", CallScience);
		//缓存检测到的感谢信
		MsgCenter.GetInstance ().CallSaveThanks ();

		InitSpecialMsg ();
	}

	/// <summary>
	/// Creates one item for each entry in the patient manager's buff notice dictionary. Duplicate
	/// notice ids are skipped by HadSame.
	/// </summary>
	private void InitSpecialMsg ()
	{
		Dictionary<string, SpecialPatientInfo> buffDic = PatientManager.GetInstance ().GetBuffNoticeDic ();

		foreach (SpecialPatientInfo info in buffDic.Values) {
			CreateSpecialPatient (info);
		}
	}

	/// <summary>
	/// Learning science 3 at level 2 removes the NoScience item keyed "3_2", if there is one.
	/// </summary>
	private void CallScience (int scienceId, int needLv)
	{
		RemoveChild (MsgEvent.NoScience, scienceId + "_" + needLv);
	}

	private void CallBuild (BuildingConfig config)
	{
		RemoveChild (MsgEvent.NoDepartment, config.id + string.Empty);
	}

	/// <summary>
	/// Removes the NoDepartment entry keyed by the patient's config id, then the science entries
	/// for each of the patient's tech requirements.
	/// </summary>
	private void CallLeave (QuavaNixPatient info)
	{
		int pid = info.data.config.id;

		// Unity's bool conversion also treats a destroyed patient as false. The patient passed in
		// the last CreateOther call is told only when it is the one that left.
		if (mPatientInfo && mPatientInfo == info) {
			mPatientInfo.IHaveFoundMyTargetBuild ();
		}

		RemoveChild (MsgEvent.NoDepartment, pid + string.Empty);

		// Once no group exists under this key the loop stops, and RemoveChild is never called with
		// an empty group.
		string key = MsgType.no_science.ToString ();

		List<NeedTechonolgyItem> technogyList = info.data.config.technologyInfo.NeedTechList;

		for (int i = 0; i < technogyList.Count; i++) {

			if (!mColons.ContainsKey (key)) {
				break;
			}

			ScienceType scienceType = technogyList [i].needId;
			int needLv = technogyList [i].needLevel;
			RemoveChild (MsgEvent.NoScience, (int)scienceType + "_" + needLv);
		}
	}

	/// <summary>
	/// The badge shows only while at least one item is live, but its number is updated every time.
	/// </summary>
	private void CheckTip ()
	{
		mTip.SetActive (hasMsgTip);
		mTipNum.text = childCount + string.Empty;
	}

	/// <summary>
	/// A prize or a fire for a clerk removes that clerk's resignation item, keyed by uId.
	/// </summary>
	private void CallResignaction (ClerkInfo info)
	{
		RemoveChild (MsgEvent.Resignaction, info.uId + string.Empty);
	}

	/// <summary>
	/// Unlike CallLeave, this tells every kicked-out patient that it found its target, not only the
	/// one stored from CreateOther.
	/// </summary>
	private void CallPatient (QuavaNixPatient info)
	{
		info.IHaveFoundMyTargetBuild ();
		RemoveChild (MsgEvent.NoDepartment, info.data.config.id + string.Empty);
	}

	public int GetChildCount ()
	{
		return childCount;
	}

	/// <summary>
	/// Plays the notice sound, clones mChild under the grid, calls Init on the new item, lays out
	/// the grid again and counts the item. The caller must store the returned item in mColons.
	/// </summary>
	private MsgItemControl AddChild ()
	{
		Audio2DManager.instance.PlaySound ("sound_notice");

		GameObject obj = NGUITools.AddChild (mParent.gameObject, mChild);

		MsgItemControl ctr = obj.GetComponent<MsgItemControl> ();

		ctr.Init ();

		// Smooth animation is switched on only while the panel is active, so items added while it
		// is hidden are placed without animation.
		if (gameObject.activeSelf && !mParent.animateSmoothly) {
			mParent.animateSmoothly = true;
		}

		mParent.Reposition ();

		childCount++;

		CheckTip ();

		return ctr;
	}

	/// <summary>
	/// A missing group or id only logs and returns. Repeated or unmatched removal events leave the
	/// count unchanged.
	/// </summary>
	private void RemoveChild (string msgEvent, string configId)
	{
		if (!mColons.ContainsKey (msgEvent)) {
			BJDebug.Log ("不存在该通知：key：" + msgEvent);
			return;
		}

		if (!mColons [msgEvent].ContainsKey (configId)) {
			BJDebug.Log ("通知对象已经被删掉了：key:" + msgEvent + "...configId：" + configId);
			return;
		}

		childCount--;

		CheckTip ();

		// DestroyImmediate takes the item out before Reposition, so the grid is laid out without
		// it in this same frame.
		GameObject.DestroyImmediate (mColons [msgEvent] [configId].gameObject);

		if (gameObject.activeSelf && !mParent.animateSmoothly) {
			mParent.animateSmoothly = true;
		}

		mParent.Reposition ();
		mColons [msgEvent].Remove (configId);
	}

	/// <summary>
	/// Clears the invalid item.
	/// </summary>
	/// <description>
	/// 当通知里的对象已经被删除了 却又触发通知时使用
	/// </description>
	public void ClearInvalidItem (string msgEvent, MsgItemControl ctr)
	{
		// Finds the id by scanning its group for this exact item, since the caller has only the
		// item.
		if (!mColons.ContainsKey (msgEvent)) {
			return;
		}

		string configId = string.Empty;

		foreach (KeyValuePair<string, MsgItemControl> item in mColons[msgEvent]) {
			if (item.Value == ctr) {
				configId = item.Key;
				break;
			}
		}

		// An empty id means the item is not in the group, so nothing is destroyed or counted.
		if (configId == string.Empty) {
			return;
		}

		if (ctr != null && ctr.gameObject != null) {
			GameObject.DestroyImmediate (ctr.gameObject);
		}

		// The count drops only when the entry is really removed, which keeps childCount equal to
		// the number of stored entries.
		if (mColons[msgEvent].ContainsKey (configId)) {
			mColons [msgEvent].Remove (configId);
			childCount--;
			CheckTip ();
		}
	}

	/// <summary>
	/// Also creates the inner dictionary for a new type. Callers rely on this when they then write
	/// mColons[key][id]. An entry whose stored item is null counts as absent and gets replaced.
	/// </summary>
	private bool HadSame (string key, string idKey)
	{
		bool result = false;

		if (!mColons.ContainsKey (key)) {
			mColons [key] = new Dictionary<string, MsgItemControl> ();
		}

		if (mColons [key].ContainsKey (idKey) && mColons [key] [idKey] != null) {
			result = true;
		}

		return result;
	}

	/// <summary>
	/// bulidId is the inner key for NoDepartment. Called without it, the key is "-1".
	/// </summary>
	public void CreateOther (string type, QuavaNixPatient pInfo, int bulidId = -1)
	{
		string msgType = type;
		int configId = pInfo.data.config.id;

		mPatientInfo = pInfo;

		// The patient is sent on with WhereShouldIGo whether the alert is new or already listed.
		if (type == MsgEvent.NoDepartment) {
			if (HadSame (msgType, bulidId + string.Empty)) {
				pInfo.WhereShouldIGo ();
				return;
			}

			MsgItemControl ctr = AddChild ();

			mColons [msgType] [bulidId + string.Empty] = ctr;

			ctr.CreateOther (type, pInfo, ctr.gameObject);

			// Called after the alert exists; the patient shows that it is looking for its room.
			pInfo.WhereShouldIGo ();

		} else if (type == MsgEvent.NoScience) {

			// One item per science requirement not yet learned. With requirements (3, level 2) and
			// (5, level 1), and only science 5 at level 1 learned, one item keyed "3_2" is made.
			List<NeedTechonolgyItem> technogyList = pInfo.data.config.technologyInfo.NeedTechList;
			for (int i = 0; i < technogyList.Count; i++) {

				ScienceType scienceType = technogyList [i].needId;
				int needLv = technogyList [i].needLevel;
				bool haveTech = TechnologyManager.GetInstance ().IsHaveTechnology (scienceType, needLv);
				if (!haveTech) {
					if (HadSame (msgType, (int)scienceType + "_" + needLv)) {
						continue;
					}

					MsgItemControl ctr = AddChild ();

					mColons [msgType] [(int)scienceType + "_" + needLv] = ctr;

					ctr.CreateOther (type, pInfo, ctr.gameObject, (int)scienceType, needLv);
				}
			}
		} else {
			// Any other type is keyed by the patient config id.
			if (HadSame (msgType, configId.ToString ())) {
				return;
			}

			MsgItemControl ctr = AddChild ();

			mColons [msgType] [configId.ToString ()] = ctr;

			ctr.CreateOther (type, pInfo, ctr.gameObject);
		}
	}

	/// <summary>
	/// Same as the NoScience branch above, but for a single given requirement, with pCtrl as the
	/// patient shown in the item.
	/// </summary>
	public void CreateOther (string type, NeedTechonolgyItem pInfo, QuavaNixPatient pCtrl)
	{
		ScienceType scienceType = pInfo.needId;
		int needLv = pInfo.needLevel;

		bool haveTech = TechnologyManager.GetInstance ().IsHaveTechnology (scienceType, needLv);
		if (!haveTech) {
			if (HadSame (type, (int)scienceType + "_" + needLv)) {
				return;
			}

			MsgItemControl ctr = AddChild ();

			mColons [type] [(int)scienceType + "_" + needLv] = ctr;

			ctr.CreateOther (type, pCtrl, ctr.gameObject, (int)scienceType, needLv);
		}
	}

	/// <summary>
	/// The duplicate check uses the patient config id, and the item is stored under the running
	/// thankIndex.
	/// </summary>
	public void CreateThanks (string type, ThanksLetterInfo letterInfo)
	{
		string msgType = type;

		if (HadSame (msgType, letterInfo.patientConfigId.ToString ())) {
			return;
		}
		mConfigId = letterInfo.patientConfigId;

		MsgItemControl ctr = AddChild ();
		// thankIndex goes up after each stored letter, so the keys are "0", "1" and so on, and the
		// same index is passed to the item.
		mColons [msgType] [thankIndex.ToString ()] = ctr;
		ctr.CreateThanks (msgType, letterInfo, ctr.gameObject, thankIndex);
		thankIndex++;
	}

	/// <summary>
	/// Keyed by the clerk's uId, the same key CallResignaction removes by.
	/// </summary>
	public void CreateResign (ClerkInfo info)
	{
		string msgType = MsgEvent.Resignaction;
		string indexKey = info.uId;

		if (HadSame (msgType, indexKey)) {
			return;
		}

		MsgItemControl ctr = AddChild ();

		mColons [msgType] [indexKey] = ctr;
		ctr.CreateResign (info, ctr.gameObject);
	}



	/// <summary>
	/// Keyed by noticeId, so InitSpecialMsg and later calls never list the same notice twice.
	/// </summary>
	public void CreateSpecialPatient (SpecialPatientInfo info)
	{
		string msgType = MsgEvent.SpecialPatient;

		if (HadSame (msgType, info.noticeId + string.Empty)) {
			return;
		}

		MsgItemControl ctr = AddChild ();

		mColons [msgType] [info.noticeId + string.Empty] = ctr;
		ctr.CreateSpecialPatient (info, ctr.gameObject);
	}

	/// <summary>
	/// Keyed by the thief attack's uId, at most one item per attack.
	/// </summary>
	public void CreateThiefAttack (ThiefAttackInfo info)
	{
		string msgType = MsgEvent.ThiefAttack;

		if (HadSame (msgType, info.uId)) {
			return;
		}

		MsgItemControl ctr = AddChild ();

		mColons [msgType] [info.uId] = ctr;
		ctr.CreateThiefAttack (info, ctr.gameObject);
	}

	/// <summary>
	/// Each removal matches a subscription made in Init, including the two-string
	/// msg_center_destroy handler.
	/// </summary>
	void OnDestroy ()
	{
		EventNotificationCenter.GetInstance ().RemoveListener<string, string> ("msg_center_destroy", RemoveChild);
		EventNotificationCenter.GetInstance ().RemoveListener<ClerkInfo> ("prize_person", CallResignaction);
		EventNotificationCenter.GetInstance ().RemoveListener<ClerkInfo> ("fire_person", CallResignaction);
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNixPatient> ("overview_leave", CallLeave);
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNixPatient> ("overview_dead", CallLeave);
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNixPatient> ("overview_cure_success", CallLeave);
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNixPatient> ("overview_kick_out", CallLeave);
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNixPatient> (SceneEvent.OTHER_DELETE_PATIENT, CallLeave);
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNixPatient> ("kick_out_patient", CallPatient);
		EventNotificationCenter.GetInstance ().RemoveListener<BuildingConfig> ("compelete_build", CallBuild);
		EventNotificationCenter.GetInstance ().RemoveListener<int, int> ("study_science", CallScience);
	}

}
