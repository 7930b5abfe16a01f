/*
 * Runs the two-step guide shown on a new map. Step 1 hides the main panel, plays a camera
 * animation, and waits for either a clean click or an 11.34-second timer. Whichever comes first
 * starts the clean coroutine once, which removes the animation, spawns the whirlwind effect and
 * shows step 2 after 3 seconds. Step 2 restores the main panel and places a button over the
 * temporary warehouse button. Clicking that button clears the guide flag, reinitializes the main
 * UI, opens warehouse building and closes the panel.
 */
using UnityEngine;
using QuavaNix;
using System.Collections;

public class NewMapGuidePanelController : MonoBehaviour
{	
	public const string GUI_PATH = "GuiPrefab/Panel_NewMapGuide";
	
	public GameObject step1Obj;
	
	public GameObject step2Obj;
	
	public GameObject cleanBtn;
	
	public UILabel step1Lab1;
	
	public UILabel step1Lab2;
	
	public UILabel step2TalkLab;
	
	public UILabel talkerNameLab;
	
	public Transform btnPos;
	
	public GameObject temphouseBtn;
	
	/// <summary>
	/// Set by the first clean request, from either the button or the timer, so the other source
	/// then does nothing.
	/// </summary>
	private bool isClean;
	
	private Coroutine autoCleanCor;
	
	public static NewMapGuidePanelController Create ()
	{
		GameObject go = Instantiate(Resources.Load(GUI_PATH)) as GameObject;
		NewMapGuidePanelController item = go.GetComponent<NewMapGuidePanelController>();
		item.Init();
		return item;
	}
	
	void Init ()
	{
		InitStaticPart();
		PlayStep1();
	}
	
	void InitStaticPart ()
	{
		step1Lab1.text = LanguageManager.GetInstance().GetText("new_map_guide_step1_lab1");
		step1Lab2.text = LanguageManager.GetInstance().GetText("new_map_guide_step1_lab2");
		step2TalkLab.text = LanguageManager.GetInstance().GetText("new_map_guide_step2_lab");
		talkerNameLab.text = LanguageManager.GetInstance().GetText("default_guide_person");
		
		UIEventListener.Get(cleanBtn).onClick = OnCleanBtn;
		UIEventListener.Get(temphouseBtn).onClick = OnTempWarehouseBtn;
	}
	
	void PlayStep1 ()
	{
		step1Obj.SetActive(true);
		step2Obj.SetActive(false);
		
		MainUIController.instance.HidePanel(true);
		// Hides the warehouse button's first child during the guide, and OnTempWarehouseBtn turns
		// it back on.
		MainUIController.instance.tempWarehouseBt.transform.GetChild(0).gameObject.SetActive(false);
		QuavaNixObjManager.instance.PlayNewMapGuideCameraAnim();
		
		autoCleanCor = StartCoroutine(AutoClean());
	}
	
	IEnumerator AutoClean ()
	{
		yield return new WaitForSeconds (11.34f);
		if(!isClean)
			_CleanGarbage();
	}
	
	private void OnCleanBtn (GameObject go) 
	{
		if(!isClean)
			_CleanGarbage();
	}
	
	private void _CleanGarbage()
	{
		isClean = true;	
		// Stops the timer when the click came first. cleanCor then keeps the clean coroutine from
		// starting twice.
		if(autoCleanCor != null)
			StopCoroutine(autoCleanCor);
		if(cleanCor == null)
			cleanCor = StartCoroutine(CleanGarbage());
	}
	
	private Coroutine cleanCor;
	
	IEnumerator CleanGarbage ()
	{
		QuavaNixObjManager.instance.DeleteNewMapGuideCameraAnim();
		UseWhirlwindController.Create();
		step1Obj.SetActive(false);
		yield return new WaitForSeconds(3);
		PlayStep2();
	}
	
	void PlayStep2 ()
	{
		step2Obj.SetActive(true);
		MainUIController.instance.HidePanel(false);
		
		// Copies the world position so the guide's button sits on top of the real warehouse
		// button.
		btnPos.position = MainUIController.instance.tempWarehouseBt.transform.position;
	}
	
	private void OnTempWarehouseBtn (GameObject go)
	{
		GameManager.GetInstance().isPlayNewMapGuide = false;
		MainUIController.instance.Init();
		BuildWarehouseController.Create(true);
		MainUIController.instance.tempWarehouseBt.transform.GetChild(0).gameObject.SetActive(true);
		GetComponent<UIComponent>().End();;
	}
}
