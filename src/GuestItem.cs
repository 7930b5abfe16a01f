/*
 * Sets the icon sprite by name, then resizes it pixel-perfect.
 */
using UnityEngine;

public class GuestItem : MonoBehaviour
{
    public UISprite icon;

    public void Refresh(string iconName)
    {
        icon.spriteName = iconName;
        icon.MakePixelPerfect();
    }
}
