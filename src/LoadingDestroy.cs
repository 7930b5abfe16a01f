/*
 * When this object is destroyed, unloads the texture of every UITexture below it, inactive ones
 * included, through Resources.UnloadAsset.
 */
using UnityEngine;

public class LoadingDestroy : MonoBehaviour
{
	public LoadingDestroy ()
	{
	}
	
	void OnDestroy () 
	{
		//UITexture子节点图片unload
		Component[] uiTextureRoot = transform.GetComponentsInChildren(typeof(UITexture), true);
		
		//卸载UITexture中的图片资源
		foreach (UITexture texture in uiTextureRoot)
		{
			if (texture != null && texture.mainTexture != null)
			{
				Resources.UnloadAsset(texture.mainTexture);
			}
		}
	}
}
