/*
 * Keeps a static reference to itself and swaps the scene's Panel_Main for a panel loaded by name,
 * then swaps back.
 */
using UnityEngine;

public class UIController : MonoBehaviour {

	private Transform PanelMain;
	private GameObject Panelui;
	private static UIController _instnce;
	
	public static UIController Instance(){
		return _instnce;
	}
	
	
	void Awake(){
		PanelMain = GameObject.Find ("Panel_Main").transform;
		_instnce = this;
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	
	//显示第二个界面
	void ShowPanel(string panelName)
	{
		// The name is appended to the path, so "Shop" loads GuiPrefab/Panel_Shop. The copy is
		// parented here with zero position and unit scale.
		Panelui = Instantiate (Resources.Load ("GuiPrefab/Panel_" + panelName)as GameObject)as GameObject;
		if (Panelui) {
			Panelui.transform.parent = this.transform;
			Panelui.transform.localPosition=Vector3.zero;	
			Panelui.transform.localScale=Vector3.one;
			PanelMain.gameObject.SetActive(false);
		} else {
			Debug.Log("没有找到Panel");
		}
	}
	
	//隐藏第二界面
	public void ConcealPanel()
	{
		// Acts on the most recent panel created by ShowPanel, so ShowPanel must have run first.
		Panelui.gameObject.SetActive (false);
		PanelMain.gameObject.SetActive (true);
	}
}
