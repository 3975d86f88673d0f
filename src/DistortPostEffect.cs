/*
 * Applies a full-screen distortion: each frame, the material gets its noise texture and distortion
 * settings, and the camera image is copied to the output through that material.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class DistortPostEffect : PostEffectsBase
{
    public Material _Material;
    [Range(0, 1)]
    public float DistortTimeFactor = 0.15f;
    [Range(0, 0.2f)]
    public float DistortStrength = 0.01f;
    public Texture NoiseTexture;
    public int downSample = 4;
    Camera mainCam;
    RenderTexture renderTexture;

    public void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (_Material)
        {
            _Material.SetTexture("_NoiseTex", NoiseTexture);
            _Material.SetFloat("_DistortTimeFactor", DistortTimeFactor);
            _Material.SetFloat("_DistortStrength", DistortStrength);
            Graphics.Blit(source, destination, _Material);
        }
        else
        {
            // Without a material the image passes through unchanged, so the camera still shows a
            // picture.
            Graphics.Blit(source, destination);
        }
    }
}
