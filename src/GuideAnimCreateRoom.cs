using UnityEngine;

/// <summary>
/// Guide intro animation for building the first room.
/// </summary>
public class GuideAnimCreateRoom : GuideAnimCreate
{
	public static GuideAnimCreateRoom Create(GameObject parent, UIEventListener.VoidDelegate onEnd)
	{
		return Create<GuideAnimCreateRoom>("GuiPrefab/Guide/GuideAnimCreateRoom", parent, onEnd);
	}
}
