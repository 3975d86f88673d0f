/*
 * Draws an outline around objects on layer 30. Before the main camera draws, a child camera copies
 * its view and renders only that layer with the replacement shader into a downsampled texture. The
 * image step then blurs that texture with pass 0 of the material and combines the blur, the
 * unblurred texture and the camera image with pass 1. Enabling or disabling the component switches
 * the child camera on or off, and destroying the component releases the texture and removes the
 * child camera.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class OutlinePostEffect : MonoBehaviour
{
    Camera mainCam;
    Camera copyCam;
    RenderTexture renderTexture;
    public Color outlineColor = Color.green;
    public Shader outlineShader;
    public float samplerScale = 0.01f;
    [Range(0, 10)]
    public int downSample;
    [Range(0, 10)]
    public int iteration;
    public float strength = 1;

    public Material _Material;
    private static class Uniforms
    {
        internal static readonly int _OriTex = Shader.PropertyToID("_OriTex");
        internal static readonly int _BlurTex = Shader.PropertyToID("_BlurTex");
        internal static readonly int _OutlineColor = Shader.PropertyToID("_OutlineColor");
        internal static readonly int _offsets = Shader.PropertyToID("_offsets");
        internal static readonly int _strength = Shader.PropertyToID("_strength");
    }

    void Awake()
    {
        InitAdditionalCam();
    }

    /// <summary>
    /// Called from Awake. It reuses a child named PostEffectCam and that child's Camera if present,
    /// so repeated setup finds the existing copy camera instead of adding another.
    /// </summary>
    void InitAdditionalCam()
    {
        mainCam = GetComponent<Camera>();
        if (mainCam == null)
            return;
        GameObject childCam = null;
        Transform tfCam = transform.Find("PostEffectCam");
        if (tfCam)
        {
            childCam = tfCam.gameObject;
        }
        else
        {
            childCam = new GameObject("PostEffectCam");
        }
        copyCam = childCam.GetComponent<Camera>();
        if (!copyCam)
        {
            copyCam = childCam.AddComponent<Camera>();
        }
        SetAdditionalCam();
    }

    void SetAdditionalCam()
    {
        if (copyCam)
        {
            copyCam.transform.parent = mainCam.transform;
            copyCam.transform.localPosition = Vector3.zero;
            copyCam.transform.localRotation = Quaternion.identity;
            copyCam.transform.localScale = Vector3.one;
            copyCam.farClipPlane = mainCam.farClipPlane;
            copyCam.nearClipPlane = mainCam.nearClipPlane;
            copyCam.fieldOfView = mainCam.fieldOfView;
            copyCam.backgroundColor = Color.clear;
            copyCam.clearFlags = CameraClearFlags.SolidColor;
            // Only layer 30 is drawn, over a clear background, so the texture holds only those
            // objects. Depth -999 makes this camera render before cameras with higher depth.
            copyCam.cullingMask = 1 << 30;
            copyCam.depth = -999;
            if (renderTexture == null)
            {
                // Allocated only once here, and each downSample step halves the size; for example,
                // 1920 >> 2 = 480.
                renderTexture = RenderTexture.GetTemporary(copyCam.pixelWidth >> downSample, copyCam.pixelHeight >> downSample, 0);
            }
        }
    }

    void OnEnable()
    {
        SetAdditionalCam();
        if (copyCam)
        {
            copyCam.enabled = true;
        }
    }

    void OnDisable()
    {
        if (copyCam)
        {
            copyCam.enabled = false;
        }
    }

    void OnDestroy()
    {
        if (renderTexture)
		{
	       	RenderTexture.ReleaseTemporary(renderTexture);
        }
        if (copyCam)
        {
            DestroyImmediate(copyCam.gameObject);
        }
    }

    void OnPreRender()
    {
        if (copyCam && copyCam.enabled)
        {
            if (renderTexture != null)
            {
                // Reallocates the texture when the screen size changes, so it keeps matching the
                // downsampled screen.
                if (renderTexture.width != Screen.width >> downSample || renderTexture.height != Screen.height >> downSample)
                {
                    RenderTexture.ReleaseTemporary(renderTexture);
                    renderTexture = RenderTexture.GetTemporary(Screen.width >> downSample, Screen.height >> downSample, 0);
                }
            }
            copyCam.targetTexture = renderTexture;
            // An empty replacement tag draws every visible object with outlineShader instead of
            // its own shader.
            copyCam.RenderWithShader(outlineShader, "");
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (_Material && renderTexture)
        {
            RenderTexture rt1 = RenderTexture.GetTemporary(source.width >> downSample, source.height >> downSample, 0);
            RenderTexture rt2 = RenderTexture.GetTemporary(source.width >> downSample, source.height >> downSample, 0);
            // Each blur round is a vertical pass followed by a horizontal pass, ping-ponging
            // between rt1 and rt2 so the result always ends in rt2. An iteration of 2 gives three
            // rounds, six blits in all.
            _Material.SetVector(Uniforms._offsets, new Vector4(0, samplerScale, 0, 0));
            Graphics.Blit(renderTexture, rt1, _Material, 0);
            _Material.SetVector(Uniforms._offsets, new Vector4(samplerScale, 0, 0, 0));
            Graphics.Blit(rt1, rt2, _Material, 0);
            for (int i = 0; i < iteration; i++)
            {
                _Material.SetVector(Uniforms._offsets, new Vector4(0, samplerScale, 0, 0));
                Graphics.Blit(rt2, rt1, _Material, 0);
                _Material.SetVector(Uniforms._offsets, new Vector4(samplerScale, 0, 0, 0));
                Graphics.Blit(rt1, rt2, _Material, 0);
            }
            _Material.SetTexture(Uniforms._OriTex, renderTexture);
            _Material.SetTexture(Uniforms._BlurTex, rt2);
            _Material.SetFloat(Uniforms._strength, strength);
            _Material.SetColor(Uniforms._OutlineColor, outlineColor);
            // Pass 1 combines the camera image with the copy camera texture and its blurred
            // version, using strength and outlineColor.
            Graphics.Blit(source, destination, _Material, 1);
            RenderTexture.ReleaseTemporary(rt1);
            RenderTexture.ReleaseTemporary(rt2);
        }
        else
        {
            Graphics.Blit(source, destination);
        }
    }
}
