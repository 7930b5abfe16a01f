using UnityEngine;

/// <summary>
/// Guide intro animation for creating the reception desk.
/// </summary>
public class GuideAnimCreateReception : GuideAnimCreate
{
	public static GuideAnimCreateReception Create(GameObject parent, UIEventListener.VoidDelegate onEnd)
	{
		return Create<GuideAnimCreateReception>("GuiPrefab/Guide/GuideAnimCreateReception", parent, onEnd);
	}
}
