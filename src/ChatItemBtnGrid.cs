/*
 * Opens the action popup for a chat entry sent by another player. The actions are: view member
 * info, visit, view society (only if the sender has a society name), report, shield, and add
 * friend (only if not already a friend). The entry is kept in a static field, so every handler
 * acts on the entry of the most recently opened popup. Report and shield each ask for confirmation
 * first. They send no request when the id is already in ChatManager's matching list, and they add
 * the id to that list only when the server reports success.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChatItemBtnGrid : MonoBehaviour {
	
	private static ChatInfo mInfo;
	private static SystemDelegate.VoidDelegate mRefresh;

	public static void Create(ChatInfo other, SystemDelegate.VoidDelegate refreshDel = null) {
		Vector3 touchPos = GameManager.GetInstance().mTouchPos;
		// Clicking your own message opens nothing. This check runs before the static fields are
		// overwritten, so the previous entry is kept.
		if (other.gpId_ == PlayerInfo.GetInstance().GetGpId())	return;
		mRefresh = refreshDel;
		mInfo = other;
		List<BtnEvent> btnEvents = new List<BtnEvent>();
		btnEvents.Add(new BtnEvent(GetText("check_member_info"), OnChatInfo));
		btnEvents.Add(new BtnEvent(GetText("visit"), OnVisitor));
		if (!string.IsNullOrEmpty(mInfo.societyInfo_.societyName)) {
			btnEvents.Add(new BtnEvent(GetText("check_society"), OnShowSociety));
		}
		btnEvents.Add(new BtnEvent(GetText("report_member"), OnReport));
		btnEvents.Add(new BtnEvent(GetText("shield_member"), OnShield));
		if (!FriendPanelManager.GetInstance().IsFriend(mInfo.gpId_))
			btnEvents.Add(new BtnEvent(GetText("add_friend"), OnAddFriend));
		// The last touch position becomes the popup's screen pivot. The list always has at least
		// four entries, so Create does not return null here for an empty list. The title shows the
		// sender's name.
		BtnGridPanel panel = BtnGridPanel.Create(btnEvents, touchPos);
		if (panel != null) {
			panel.SetSpecielPanel(mInfo.name_);
		}
	}

	private static void OnShield() {
		// The sender's name is put into the localized confirmation text. The request is sent only
		// when the confirm button is pressed.
		ConfirmDlg.CreateConfirmAndCancel(string.Format(GetText("sure_shield"), mInfo.name_), delegate(GameObject g) {
			CallShield();
		});
	}

	private static void OnAddFriend() {
		FriendPanelManager.GetInstance().AddFriend(mInfo.gpId_);
	}

	private static void CallShield() {
		// An id that is already shielded gets the success tip without contacting the server again.
		if (ChatManager.GetInstance().shieldGpIds.Contains(mInfo.gpId_)) {
			WeakTip.CreateTip(GetText("shielded_success"));
			return;
		}
		SocketNetCommand command = new SocketNetCommand((short)NetProtocol.ON_SHIELD_MEMBER, SuccessShield, Fail);
		command.AddField("targetGpId", mInfo.gpId_);
		SocketDelayManager.Instance.SendDelay(command);
	}

	/// <summary>
	/// The id is recorded locally only after the server confirms, so a failed request can be
	/// retried.
	/// </summary>
	private static void SuccessShield(JsonValue json) {
		ChatManager.GetInstance().shieldGpIds.Add(mInfo.gpId_);
		WeakTip.CreateTip(GetText("shielded_success"));
	}

	private static void SuccessReport(JsonValue json) {
		ChatManager.GetInstance().reportGpIds.Add(mInfo.gpId_);
		WeakTip.CreateTip(GetText("report_success"));
	}

	private static void OnReport() {
		ConfirmDlg.CreateConfirmAndCancel(string.Format(GetText("sure_report"), mInfo.name_), delegate(GameObject g) {
			CallReport();
		});
	}

	private static void CallReport() {
		// An already reported id gets the success tip, so the same member is not reported twice
		// from this client.
		if (ChatManager.GetInstance().reportGpIds.Contains(mInfo.gpId_)) {
			WeakTip.CreateTip(GetText("report_success"));
			return;
		}
		SocketNetCommand command = new SocketNetCommand((short)NetProtocol.ON_REPORT_MEMBER, SuccessReport, Fail);
		command.AddField("targetGpId", mInfo.gpId_);
		SocketDelayManager.Instance.SendDelay(command);
	}

	private static void OnChatInfo() {
		// Does nothing when the chat panel controller has no instance.
		if (ChatPanelController.Instance == null)	return;
		ChatPanelController.Instance.ShowDetail(mInfo);
	}

	private static void OnShowSociety() {
		SocietyManager.GetInstance().SearchSociety(mInfo.societyInfo_.societyId, delegate (JsonValue json) {
			// A search result whose memberInfo is empty is shown with the text stored under the
			// server_sc_1208 key.
			if (json.Get("memberInfo").GetLength() > 0) {
				SocietyPanelController.SeeMemberSociety(json, mInfo.societyInfo_.societyId);
			}else {
				WeakTip.CreateTip(GetText("server_sc_1208"));
			}
		}, delegate (JsonValue json) {
			// The server status code picks the localized message key. For example, sc 1208 reads
			// "server_sc_1208".
			int sc = json.Get("sc").GetInt();
			ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc));
		});
	}

	private static void OnVisitor() {
		QuavaNix.FriendManager.Visit(mInfo.gpId_, 2);
	}

	private static void Fail(JsonValue json) {
		// This uses the same status-code-to-text lookup as the society search failure:
		// "server_sc_" followed by the code.
		int sc = json.Get("sc").GetInt();
		ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc));
	}

	private static string GetText(string key) {
		return LanguageManager.GetInstance().GetText(key);
	}

}
