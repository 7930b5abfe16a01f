/*
 * Empty MonoBehaviour: Start and Update have no bodies.
 */
using UnityEngine;

public class Recruit : MonoBehaviour {

    void Start () { }

    void Update () { }
}
