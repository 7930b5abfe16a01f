// Stand-in for FingerGestures' ScreenRaycaster (the component on a camera that casts touch rays
// into the scene). Only the switch the game flips is kept; raycasts hit nothing in the stand-in.
using UnityEngine;

public class ScreenRaycaster : MonoBehaviour
{
	public bool ActiveRay = true;
}
