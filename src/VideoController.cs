/*
 * Plays a guide video from a prefab on the 2D UI camera and calls an optional completion delegate
 * once, whether playback ends, fails or is skipped. Each path clears _onComplete after calling it,
 * so only the first one fires.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Video;
using SystemDelegate;

public class VideoController : MonoBehaviour {
	public const string SOURCE_PATH = "Prefab/Panel_NewMapGuideVideo";

	public VideoPlayer player;
	public GameObject loadingBg;
	public GameObject skipSpr;
	public GameObject skipBtn;

	private VoidDelegate _onComplete;
	private bool _isVideoStart = false;
	private static VideoController Instance;

	public static void Play(VoidDelegate onComplete = null) {
		// While an instance exists, further calls are ignored and their delegate is never called.
		if (Instance == null) {
			GameObject go = Instantiate(Resources.Load(SOURCE_PATH)) as GameObject;
			Instance = go.GetComponent<VideoController>();
			Instance._onComplete= onComplete;
			Instance._Init();
		}
	}

	private void _Init() {
		Audio2DManager.instance.StopBGM ();
		player.targetCamera = UIManager.GetInstance ().camera2D;
		player.errorReceived += PlayerErrorOperation;
		player.Play ();
		UIEventListener.Get (skipBtn).onClick = OnSkipBtn;

		if (_onComplete != null) {
			StartCoroutine (_WaitForVideoEnd ());
		}
	}

	private void PlayerErrorOperation(VideoPlayer source, string message) {
		skipSpr.SetActive (false);
		loadingBg.SetActive (true);
		if (_onComplete != null) {
			_onComplete.Invoke ();
			_onComplete = null;
		}
	}

	private void OnSkipBtn(GameObject go) {
		// Stopping coroutines keeps _WaitForVideoEnd from running its own end handling after the
		// skip.
		StopAllCoroutines ();
		player.Pause ();
		player.targetCamera = null;
		skipSpr.SetActive (false);
		loadingBg.SetActive (true);

		if (_onComplete != null) {
			_onComplete.Invoke ();
			_onComplete = null;
		}
	}

	private IEnumerator _WaitForVideoEnd() {
		// The first loop waits until isPlaying first turns true, so the second loop cannot finish
		// before playback has started.
		while (true) {
			if (player.isPlaying) {
				break;
			}
			yield return 0;
		}

		while (true) {
			if (!player.isPlaying) {
				if (_onComplete != null) {
					_onComplete.Invoke ();
					_onComplete = null;
				}
				break;
			}
			yield return 0;
		}

		skipSpr.SetActive (false);
		loadingBg.SetActive (true);
		yield return 1;
		player.targetCamera = null;
	}
}
