/*
 * Replaces a renderer's materials slot by slot with mats, keeping the renderer's own material
 * wherever mats is shorter or has a null entry. For example, 3 slots with mats {A, null} gives A,
 * original, original.
 */
using UnityEngine;

public class LodTexture : MonoBehaviour {

    public Material[] mats;
    public void SetMaterialToRender(Renderer lodRenderer)
    {
        Material[] rendererMats = new Material[lodRenderer.materials.Length];

        for (int i = 0; i < rendererMats.Length; i++)
        {
            if (i < mats.Length && mats[i] != null)
            {
                rendererMats[i] = mats[i];
            }
            else
            {
                rendererMats[i] = lodRenderer.materials[i];
            }
            
        }
        lodRenderer.materials = rendererMats;
    }
}
