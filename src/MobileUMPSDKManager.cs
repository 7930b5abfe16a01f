/*
 * Receives messages from the native SDK layer on a persistent GameObject and forwards each one to
 * MobileSDKPlatformMsgHandler by numeric message ID. noop must run once to create the object
 * before Instance is set. The dispatch is queued through Loom.QueueOnMainThread rather than run on
 * the caller's thread.
 */
using UnityEngine;

/// <summary>
/// Unity mobile umpsdk manager.
/// </summary>
public class MobileUMPSDKManager : MonoBehaviour
{
    /// <summary>
    /// Set after the first noop attempt even if creation failed, so later calls never retry.
    /// </summary>
    static bool _initialized=false;

    /// <summary>
	/// Creates the persistent manager object once.
	/// </summary>
    public static void noop()
    { 
        if( !_initialized)
        { 
            try
            {
                Debug.Log("Init MobileUMPSDKManager GameObject");
                GameObject go = new GameObject("MobileUMPSDKManager");
                _instance = go.AddComponent<MobileUMPSDKManager>();
                // Keeps the manager alive across scene loads.
                DontDestroyOnLoad(go);
            }
            catch (UnityException)
            {
                Debug.LogWarning(
                    "It looks like you have the MobileUMPSDKManager on a GameObject in your scene. Please remove the script from your scene.");
            }

            _initialized = true;
        }
    }

	static MobileUMPSDKManager _instance;
    /// <summary>
    /// Null until noop has created the object.
    /// </summary>
    public static MobileUMPSDKManager Instance { get { return _instance; } }
	
	public string OnReceiveNativeMessage(int messageID, string  message)
    {
        Debug.Log(string.Format("[MobileUMPSDKManager] OnReceiveNativeMessage {0}-{1}", messageID, message));
        string retVal = null;
        Loom.QueueOnMainThread(() =>
        {
            // The int ID is cast to MobileUMPRespCommand. An ID that matches no case is ignored,
            // with only the log line above as a trace.
            switch ((MobileUMPRespCommand)messageID)
            {
                case MobileUMPRespCommand.kResultNotification:
                    MobileSDKPlatformMsgHandler.Instance.kResultNotification(message);
                    break;
                case MobileUMPRespCommand.kResult:
                    MobileSDKPlatformMsgHandler.Instance.kResult(message);
                    break;
                case MobileUMPRespCommand.kNdExitBox:
                    MobileSDKPlatformMsgHandler.Instance.kNdExitBox();
                    break;
                case MobileUMPRespCommand.kNdGameCenterExit:
                    MobileSDKPlatformMsgHandler.Instance.kNdGameCenterExit();
                    break;
                case MobileUMPRespCommand.kSDKInitFinishNotification:
                    MobileSDKPlatformMsgHandler.Instance.kSDKInitFinishNotification(message);
                    break;
                case MobileUMPRespCommand.kLoginNotification:
                    MobileSDKPlatformMsgHandler.Instance.kLoginNotification(message);
                    break;
                case MobileUMPRespCommand.kSwitchWaitLayerNotification:
                    MobileSDKPlatformMsgHandler.Instance.kSwitchWaitLayerNotification(message);
                    break;
                case MobileUMPRespCommand.kGalrotraPaySuccessNotification:
                    MobileSDKPlatformMsgHandler.Instance.kGalrotraPaySuccessNotification(message);
                    break;
                case MobileUMPRespCommand.kThirdPaySuccessNotification:
                    MobileSDKPlatformMsgHandler.Instance.kThirdPaySuccessNotification(message);
                    break;
                case MobileUMPRespCommand.kLeavePlatformNotification:
                    MobileSDKPlatformMsgHandler.Instance.kLeavePlatformNotification(message);
                    break;
                case MobileUMPRespCommand.kSessionInvalidNotification:
                    MobileSDKPlatformMsgHandler.Instance.kSessionInvalidNotification(message);
                    break;
                case MobileUMPRespCommand.kSendStatNotification:
                    MobileSDKPlatformMsgHandler.Instance.kSendStatNotification(message);
                    break;
                case MobileUMPRespCommand.kLoadAppShopNotification:
                    MobileSDKPlatformMsgHandler.Instance.kLoadAppShopNotification(message);
                    break;
            }
        });

        // Nothing assigns retVal, so the caller always receives null.
        return retVal;
    }
}
