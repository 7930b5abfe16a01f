/*
 * Spins its object around the world up axis every frame, scaled by frame time and rotateSpeed_;
 * SetRotateSpeed changes the rate at runtime.
 */
using UnityEngine;

public class RotateSelf : MonoBehaviour
{
    public float rotateSpeed_ = 10;

	void Start () {
	
	}
	
	void Update () {
	
		transform.RotateAround(Vector3.up, Time.deltaTime * (rotateSpeed_));

    }

    public void SetRotateSpeed(float val)
    {
        rotateSpeed_ = val;
    }
}
