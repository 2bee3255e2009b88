/*
 * Serializable copy of the fields of Unity's global RenderSettings that SceneSetting saves and
 * restores. Each field matches a RenderSettings property in name and type, so the lighting state
 * of a scene can be stored on a component and applied again later.
 */
using UnityEngine;

[System.Serializable]
public class RenderSettingsSave
{
    public Color ambientEquatorColor;
    public Color ambientGroundColor;
    public float ambientIntensity;
    public Color ambientLight;
    public UnityEngine.Rendering.AmbientMode ambientMode;
    public UnityEngine.Rendering.SphericalHarmonicsL2 ambientProbe;
    public Color ambientSkyColor;
    public Cubemap customReflection;
    public UnityEngine.Rendering.DefaultReflectionMode defaultReflectionMode;
    public int defaultReflectionResolution;
    public float flareFadeSpeed;
    public float flareStrength;
    public bool fog;
    public Color fogColor;
    public float fogDensity;
    public float fogEndDistance;
    public FogMode fogMode;
    public float fogStartDistance;
    public float haloStrength;
    public int reflectionBounces;
    public float reflectionIntensity;
    public Material skybox;
}
