/*
 * Holds emergency-patient data parsed from server JSON: a fixed list of three slots and the
 * emergency that is currently running. The constructor fills the list from "emergencyInfo" and
 * builds the current record from "currentEmergencyInfo". Later updates go through RefreshList and
 * RefreshCurrent. The current record counts cured and dead patients and calls its
 * emergencyTaskOver callback whenever their sum reaches totalCount.
 */
using UnityEngine;

public class EmergencyInfo {
	public class ListInfo {
		public int patientId;
		public int totalCount;
		public bool started;
		public ListInfo(JsonValue json) {
			patientId = json.Get ("patientId").GetInt ();
			totalCount = json.Get ("totalCount").GetInt ();
			// started is true only when the server sends 1; any other integer reads as false.
			started = json.Get ("started").GetInt () == 1 ? true : false;
		}
	}
	public class CurrentInfo {
		public int patientId;
		public int restCount;
		public int totalCount;
		private int _cureCount;
		public int endTime;
		private int _deathCount;
		public SystemDelegate.VoidDelegate emergencyTaskOver;
		public int cureCount {
			get { return _cureCount; }
			set {
				_cureCount = value;
				// The check runs on every assignment, so the callback can fire more than once. For
				// example, with totalCount 3, setting cureCount to 2 while deathCount is 1 fires
				// it, and a later increment fires it again.
				if (_cureCount + _deathCount >= totalCount) {
					_EmergencyTaskOver ();
				}
			}
		}
		public int deathCount {
			get { return _deathCount; }
			set {
				_deathCount = value;
				if (_cureCount + _deathCount >= totalCount) {
					_EmergencyTaskOver ();
				}
			}
		}
		public CurrentInfo(JsonValue json) {
			Refresh (json);
		}
		public void Refresh(JsonValue json) {
			// The counters are zeroed through the backing fields, so clearing them never triggers
			// the over check.
			_cureCount = 0;
			_deathCount = 0;
			if (json.HasKey ("patientId")) {
				patientId = json.Get ("patientId").GetInt ();
				restCount = json.Get ("restCount").GetInt ();
				totalCount = json.Get ("totalCount").GetInt ();
				// totalCount is already set at this point, and these assignments go through the
				// properties, so each one is checked against the new total. A payload that already
				// has cure + death >= total fires the callback during Refresh.
				cureCount = json.Get ("cureCount").GetInt ();
				endTime = json.Get ("endTime").GetInt ();
				deathCount = json.Get ("deathCount").GetInt ();
				if (json.HasKey ("leaveCount")) {
					// leaveCount is folded into deathCount, so patients who left count toward
					// finishing the emergency the same way deaths do.
					deathCount +=  json.Get ("leaveCount").GetInt ();
				}
			} else {
				// A missing patientId key means there is no active emergency. patientId 0 marks
				// that state, and PatientManager's emergency patient is cleared.
				patientId = 0;
				PatientManager.GetInstance ().ClearEmergencyPatient ();
			}
		}
		private void _EmergencyTaskOver() {
			if (null != emergencyTaskOver) {
				emergencyTaskOver ();
			}
		}
	}
	public CurrentInfo currentInfo;
	/// <summary>
	/// There are always three slots; RefreshList reads indices 0 to 2 of "emergencyInfo".
	/// </summary>
	public ListInfo[] listInfo = new ListInfo[3];
	public EmergencyInfo(JsonValue json) {
		RefreshList (json);
		currentInfo = new CurrentInfo (json.Get ("currentEmergencyInfo"));
	}
	public void RefreshList(JsonValue json) {
		JsonValue tinfo = json.Get ("emergencyInfo");
		for (int i = 0; i < listInfo.Length; i++) {
			listInfo [i] = new ListInfo (tinfo.Get (i));
		}
	}
	public void RefreshCurrent(JsonValue json) {
		currentInfo.Refresh (json);
	}
}
