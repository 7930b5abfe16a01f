/*
 * Sets the CanvasScaler's reference resolution to the current screen size at start, so in
 * scale-with-screen-size mode the scale factor becomes 1.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class UGUIScreenAdjust : MonoBehaviour {
 
 	private void Start() {
        CanvasScaler canvasScaler = this.GetComponent<CanvasScaler>();
        canvasScaler.referenceResolution = new Vector2(Screen.width, Screen.height);
    }
}
