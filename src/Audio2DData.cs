using UnityEngine;

/// <summary>
/// One background music track for Audio2DManager: the clip and whether it fades in and fades out.
/// </summary>
public class Audio2DData
{
    public AudioClip clip { get; private set; }
    public bool isFadeIn { get; private set; }
    public bool isFadeOut { get; private set; }

    public Audio2DData(AudioClip clip, bool isFadeIn, bool isFadeOut = true)
    {
        this.clip = clip;
        this.isFadeIn = isFadeIn;
        this.isFadeOut = isFadeOut;
    }

    /// <summary>
    /// The clip's length in seconds.
    /// </summary>
    public float length
    {
        get { return clip.length; }
    }
}
