/*
 * Registers EixtLayer as the exit button's click handler when the component starts.
 */
using UnityEngine;

public class LogController : MonoBehaviour
{

    public GameObject exitBt;
    private void Start()
    {
        UIEventListener.Get(exitBt).onClick = EixtLayer;
    }

    void EixtLayer(GameObject gameObj)
    {

    }
}
