/*
 * Sets an AudioSource's volume each frame from the distance between this object and a target,
 * falling linearly from maxVolume at minDistance or closer to zero at maxDistance or beyond.
 * Distances use local or world positions, depending on isUseLocalPosition.
 */
using UnityEngine;

public class Simple3DEffect : MonoBehaviour
{
    public Transform target;

    public AudioSource source;

    [HideInInspector][SerializeField]
    private float _maxDistance = 0f;

    [HideInInspector][SerializeField]
    private float _minDistance = 0f;

    public float maxDistance
    {
        get
        {
            return _maxDistance;
        }
        set
        {
            // maxDistance is kept at or above minDistance; both start at 0, so set maxDistance
            // before minDistance.
            if (value < minDistance)
            {
                _maxDistance = minDistance;
            }
            else
            {
                _maxDistance = value;
            }
        }
    }

    public float minDistance
    {
        get
        {
            return _minDistance;
        }
        set
        {
            // minDistance is clamped to the range from 0 to the current maxDistance.
            if (value > maxDistance)
            {
                _minDistance = maxDistance;
            }else if(value < 0)
            {
                _minDistance = 0;
            }else
            {
                _minDistance = value;
            }
        }
    }

	[Range(0f, 1f)]
    public float maxVolume = 1f;

    public bool isUseLocalPosition = true;

    public bool mute  
	{
		get {
			return source.mute;
		}
		set {
			if (source.mute != value)
			{
				source.mute = value;
			}
		}
	}

    private void Update()
    {
        if(target == null || source == null)
        {
            return;
        }

        float distance;
        if(isUseLocalPosition)
        {
            distance = Vector3.Distance(transform.localPosition, target.localPosition);
        }
        else
        {
            distance = Vector3.Distance(transform.position, target.position);
        }
        
        // Mathf.Lerp clamps t to 0 through 1; with maxDistance 10, minDistance 2 and distance 6, t
        // = (6 − 10) / (2 − 10) = 0.5, giving half of maxVolume.
        source.volume = Mathf.Lerp(0f, maxVolume, (distance - maxDistance) / (minDistance - maxDistance));
    }
}
