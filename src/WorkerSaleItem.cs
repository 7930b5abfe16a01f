/*
 * Shows a super clerk's icon: Refresh looks up its config and sets the sprite at pixel-perfect
 * size.
 */
using UnityEngine;

public class WorkerSaleItem : MonoBehaviour
{
	public UISprite icon;
	public void Refresh(int clerkId)
	{
		var config = ClerkManager.GetInstance().GetSuperClerkConfig(clerkId);
        icon.spriteName = config.icon.ToString();
        icon.MakePixelPerfect();
	}
}
