/*
 * Turns horizontal drags on dragContainer into movement of this panel. Each drag moves a
 * SpringPanel target, which the spring eases toward, and the x is clamped between -max(leftLimit,
 * leftMax) and -rightMax.
 */
using UnityEngine;
/// <summary>
/// 拖动场景MatchDragContainer时移动本面板
/// </summary>
public class MedicalshipMatchDrag : MonoBehaviour
{
    public GameObject dragContainer;
    public float moveSpeed = 1.5f;
    public int springStrength = 8;

    public float leftMax;
    public float rightMax;
    /// <summary>
    /// Set so low by default that leftMax wins until SetLeftLimit supplies a larger value.
    /// </summary>
    float leftLimit = -1000000000;

    SpringPanel springPanel;
    Vector3 originPos;

    void Awake()
    {
        springPanel = gameObject.GetComponent<SpringPanel>();
        if (springPanel == null)
        {
            springPanel = gameObject.AddComponent<SpringPanel>();
        }

        originPos = transform.localPosition;
        springPanel.target = transform.localPosition;
        springPanel.strength = springStrength;

        UIEventListener.Get(dragContainer).onDrag = OnDragGo;
    }
    void OnDragGo(GameObject go, Vector2 delta)
    {
        // Vertical drag is ignored; e.g. delta.x 10 with moveSpeed 1.5 shifts the target by 15.
        Vector3 targetPos = springPanel.target + new Vector3((delta.x) * moveSpeed, 0, 0);

        // The larger value gives the right-hand bound; e.g. leftMax 100 and the default leftLimit
        // keep x at or below -100.
        float dragLeftMax = leftLimit > leftMax ? leftLimit : leftMax;

        if (targetPos.x > -dragLeftMax)
        {
            targetPos.x = -dragLeftMax;
        }
        else if (targetPos.x < -rightMax)
        {
            targetPos.x = -rightMax;
        }

        springPanel.target = targetPos;
        springPanel.enabled = true;
    }
    
    /// <summary>
    /// Moves the panel back to its start position. The clip offset is shifted by the same distance
    /// so the view stays consistent, e.g. at x -300 from an origin of 0 the clip offset x drops by
    /// 300.
    /// </summary>
    public void ResetPosition() {
        float distance = transform.localPosition.x - originPos.x;
        this.GetComponent<UIPanel>().clipOffset += new Vector2(distance, 0);
        transform.localPosition = originPos;
        springPanel.target = originPos;
    }

    public void SetLeftLimit (float value) {
        leftLimit = value;
    }
}
