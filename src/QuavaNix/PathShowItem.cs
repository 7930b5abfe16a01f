/*
 * Places and orients one path segment on the map grid. SetShow moves it to a grid position,
 * converted to a local position, and picks a length and rotation from the direction. SetHide parks
 * it far to the side instead of deactivating it, so the pool can reuse it.
 */
using UnityEngine;

namespace QuavaNix
{
    public class PathShowItem : MonoBehaviour
    {
        RectTransform _rectTransform;
        /// <summary>
        /// Cached on first use; the cast throws if the object's transform is not a RectTransform.
        /// </summary>
        RectTransform rectTransform
        {
            get
            {
                if (_rectTransform == null)
                {
                    _rectTransform = (RectTransform)transform;
                }
                return _rectTransform;
            }
        }

        public void SetShow(Vector2 minomexPos, DirectionType type)
        {
            transform.localPosition = QuavaNixUtility.GetObjLocalPos(minomexPos);
            // Opposite directions share a length and differ by 180 degrees of rotation: Up and
            // Down use 26.565 and 206.565, UpLeft and DownRight stand vertical at 16.5 long, and
            // UpRight and DownLeft lie horizontal at 32.5. Any other value leaves the previous
            // size and rotation in place.
            switch (type)
            {
                case DirectionType.Up:
                    rectTransform.sizeDelta = new Vector2(18.5f, 2);
                    transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 26.565f));

                    break;
                case DirectionType.Down:
                    rectTransform.sizeDelta = new Vector2(18.5f, 2);
                    transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 206.565f));

                    break;
                case DirectionType.Left:
                    rectTransform.sizeDelta = new Vector2(18.5f, 2);
                    transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 153.435f));

                    break;
                case DirectionType.Right:
                    rectTransform.sizeDelta = new Vector2(18.5f, 2);
                    transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 333.435f));

                    break;
                case DirectionType.UpLeft:
                    rectTransform.sizeDelta = new Vector2(16.5f, 2);
                    transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));

                    break;
                case DirectionType.UpRight:
                    rectTransform.sizeDelta = new Vector2(32.5f, 2);
                    transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    break;
                case DirectionType.DownLeft:
                    rectTransform.sizeDelta = new Vector2(32.5f, 2);
                    transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
                    break;
                case DirectionType.DownRight:
                    rectTransform.sizeDelta = new Vector2(16.5f, 2);
                    transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 270));
                    break;
            }
        }

        public void SetHide()
        {
            // Only the position changes, so the segment stays active and keeps its last size and
            // rotation until SetShow runs again.
            transform.localPosition = new Vector3(-998, 0);
        }
    }
}
