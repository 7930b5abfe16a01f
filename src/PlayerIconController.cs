/*
 * Shows a player avatar by switching between a default sprite and a downloaded texture. SetIcon
 * downloads only when the URL changes and applies the bytes through SetTexture, which falls back
 * to the default sprite on null bytes. IsClear is set on destroy or when userIcon is missing.
 */
using UnityEngine;

public class PlayerIconController : MonoBehaviour
{
  public UISprite defaultIcon;
  public UITexture userIcon;
  public string GpID { get; private set; }
  public string IconURL { get; private set; }
  public bool IsClear = false;

  /// <summary>
  /// 设置头像
  /// </summary>
  /// <param name="newIconURL">头像URL</param>
  public void SetIcon(string newIconURL)
  {
    if (userIcon == null)
    {
      IsClear = true;
      return;
    }
    // A repeat call with the same URL does nothing, so a texture already shown is kept.
    if (IconURL != newIconURL)
    {
      IconURL = newIconURL;
      //设置头像
      IconManager.Instance.LoadIcon(IconURL, (bytes) =>
      {
        // The download can finish after this object is destroyed; Unity's null check on userIcon
        // skips the texture in that case.
        if (userIcon != null)
        {
          SetTexture(bytes);
        }
      });
    }
  }

  /// <summary>
  /// 设置贴图
  /// </summary>
  /// <param name="bytes">贴图流</param>
  public void SetTexture(byte[] bytes)
  {
    if (bytes != null)
    {
      defaultIcon.gameObject.SetActive(false);
      userIcon.gameObject.SetActive(true);
      IconManager.Instance.SetIconTexture(userIcon, bytes, userIcon.width, userIcon.height);
    }
    else
    {
      defaultIcon.gameObject.SetActive(true);
      userIcon.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// 设置默认头像
  /// </summary>
  public void SetDefault()
  {
    if (userIcon == null)
    {
      IsClear = true;
      return;
    }
    defaultIcon.gameObject.SetActive(true);
    userIcon.gameObject.SetActive(false);
  }

  /// <summary>
  /// 设置默认头像
  /// </summary>
  public void SetSocialDefault()
  {
    if (userIcon == null)
    {
      IsClear = true;
      return;
    }
    // Social type 108 selects a different default sprite; every other type uses MenuItem_1_0.
    if (SocialManager.GetInstance().GetSocialType() == 108)
    {
      defaultIcon.spriteName = "MenuItem_wx";
    }
    else
    {
      defaultIcon.spriteName = "MenuItem_1_0";
    }
    defaultIcon.MakePixelPerfect();
    defaultIcon.gameObject.SetActive(true);
    userIcon.gameObject.SetActive(false);
  }

  public void OnDestroy()
  {
    IsClear = true;
  }
}
