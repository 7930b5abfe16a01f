/*
 * Image whose raycast hits count only inside the PolygonCollider2D on the same object, so points
 * outside that polygon do not register. The collider is looked up on first use and cached. The
 * constructor turns raycasting on and switches to legacy mesh generation.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(PolygonCollider2D))]
public class UIPolygon : Image
{
    private PolygonCollider2D _polygon;
    private PolygonCollider2D polygon
    {
        get
        {
            if (_polygon == null)
            {
                _polygon = GetComponent<PolygonCollider2D>();
            }
            return _polygon;
        }
    }

    protected UIPolygon()
    {
        raycastTarget = true;
        useLegacyMeshGeneration = true;
    }

    override public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        // A screen-space overlay canvas passes null for eventCamera; its world space matches screen space.
        return polygon.OverlapPoint(eventCamera != null ? (Vector2)eventCamera.ScreenToWorldPoint(screenPoint) : screenPoint);
    }
}
