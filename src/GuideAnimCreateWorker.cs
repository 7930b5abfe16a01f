using UnityEngine;

/// <summary>
/// Guide intro animation for hiring the first doctor.
/// </summary>
public class GuideAnimCreateWorker : GuideAnimCreate
{
	public static GuideAnimCreateWorker Create(GameObject parent, UIEventListener.VoidDelegate onEnd)
	{
		return Create<GuideAnimCreateWorker>("GuiPrefab/Guide/GuideAnimCreateWorker", parent, onEnd);
	}
}
