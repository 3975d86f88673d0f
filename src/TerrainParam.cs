/*
 * Stores camera limits and a copy of scene render settings as serialized fields. It writes the
 * stored lighting, reflection and fog values back into RenderSettings, switches the GlobalFog
 * component, and sets the rendering path of a camera on this object or its children.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class TerrainParam : MonoBehaviour
{
    //历史遗留问题
    [HideInInspector]
    public Vector2 xLimit;
    [HideInInspector]
    public Vector2 zLimit;

    //备份摄像机的参数，因为特效会改变摄像机参数.
    [HideInInspector]
    public float maxPitch = 60;
    [HideInInspector]
    public Vector2 heightLimit = new Vector2(2,50);

    [HideInInspector]
    public float zoomSpeed = 40;

    [HideInInspector]
    public float dragMoveSpeed = 0.1f;

    [HideInInspector]
    public float dragPitchSpeed = 0.2f;

    [HideInInspector]
    public float rotSpeed = 5.0f;


    //备份渲染配置表.

    [HideInInspector]
    [SerializeField]
    public Material skybox;

    [HideInInspector]
    [SerializeField]
    public Light sun;

    [HideInInspector]
    [SerializeField]
    public UnityEngine.Rendering.AmbientMode ambientMode;

    [HideInInspector]
    [SerializeField]
    public float ambientIntensity = 1;

    [HideInInspector]
    [SerializeField]
    public Color ambientSkyColor = Color.white;

    [HideInInspector]
    [SerializeField]
    public Color ambientEquatorColor;

    [HideInInspector]
    [SerializeField]
    public Color ambientGroundColor;

    [HideInInspector]
    [SerializeField]
    public Color ambientLight;

    [HideInInspector]
    [SerializeField]
    public UnityEngine.Rendering.DefaultReflectionMode defaultReflectionMode; 

    [HideInInspector]
    [SerializeField]
    public Cubemap customReflection;

    [HideInInspector]
    [SerializeField]
    public Mode fogMode = new Mode();

    [HideInInspector]
    [SerializeField]
    public Color fogColor;

    [HideInInspector]
    [SerializeField]
    public float fogDensity;

    [HideInInspector]
    [SerializeField]
    public float fogStartDistance;

    [HideInInspector]
    [SerializeField]
    public float fogEndDistance;

    [HideInInspector]
    [SerializeField]
    public float haloStrength;

    [HideInInspector]
    [SerializeField]
    public RenderingPath renderingPath3d = RenderingPath.UsePlayerSettings;


    public void SaveRenderSeting()
    {
    }

    public void LoadRenderSetting(GlobalFog gfog)
    {
        RenderSettings.skybox = skybox;
        RenderSettings.sun = sun;
        RenderSettings.ambientMode = ambientMode;
        RenderSettings.ambientIntensity = ambientIntensity;
        RenderSettings.ambientSkyColor = ambientSkyColor;
        RenderSettings.ambientEquatorColor = ambientEquatorColor;
        RenderSettings.ambientGroundColor = ambientGroundColor;
        RenderSettings.ambientLight = ambientLight;
        RenderSettings.defaultReflectionMode = defaultReflectionMode;
        RenderSettings.customReflection = customReflection;

        // Built-in fog is always switched off here, and the GlobalFog component passed in is
        // enabled only when fogMode is not None.
        RenderSettings.fog = false;
        if (gfog)
        {
            gfog.enabled = (fogMode != Mode.None);
        }
        // With Mode.None, the fog color, density, distances and halo strength in RenderSettings
        // keep whatever values they already had.
        if (fogMode != Mode.None)
        {
            // The cast relies on matching numbers: Linear 1, Exponential 2 and Exponential2 3 line
            // up with Unity's FogMode Linear, Exponential and ExponentialSquared.
            RenderSettings.fogMode = (FogMode)fogMode;
            RenderSettings.fogColor = fogColor;
            RenderSettings.fogDensity = fogDensity;
            RenderSettings.fogStartDistance = fogStartDistance;
            RenderSettings.fogEndDistance = fogEndDistance;
            RenderSettings.haloStrength = haloStrength;
        }

        // GetComponentInChildren checks this object first, so a Camera here takes precedence over
        // one in a child. With no camera at all, the rendering path is left alone.
        Camera camera = this.GetComponentInChildren<Camera>();
        if (camera)
        {
            camera.renderingPath = renderingPath3d;            
        }

    }


    /// <summary>
    /// Mirrors FogMode with an added None at 0, so one field records both whether fog is on and
    /// which formula it uses.
    /// </summary>
    public enum Mode
    {
        None,       // No fog.
        Linear,     // Linear fog.
        Exponential,    // Exponential fog.
        Exponential2,   // Exponential squared fog (use to be just Exponential).
    }

}
