/*
 * Declares a MonoBehaviour whose Start and Update bodies contain no code.
 */
using UnityEngine;

public class LotteryInfo : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
