/*
 * Each time a camera is about to render the object, pushes the noise texture, the distortion
 * settings and a scaled time array into a material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DistortEffect : MonoBehaviour
{
    public Material _Material;
    [Range(0, 1)]
    public float DistortTimeFactor = 0.15f;
    [Range(0, 0.2f)]
    public float DistortStrength = 0.01f;
    public Texture NoiseTexture;

    float[] time = new float[4];
    void OnWillRenderObject()
    {
        if (_Material)
        {
            _Material.SetTexture("_NoiseTex", NoiseTexture);
            _Material.SetFloat("_DistortTimeFactor", DistortTimeFactor);
            _Material.SetFloat("_DistortStrength", DistortStrength);
            float t = Time.time;
            // At t = 10 seconds the array holds 0.5, 10, 20 and 30.
            time[0] = t * 0.05f; time[1] = t * 1; time[2] = t * 2; time[3] = t * 3;
            _Material.SetFloatArray("_Time", time);
        }
    }
}
