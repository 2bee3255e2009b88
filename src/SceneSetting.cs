/*
 * Holds lighting data for a scene together with the VisibleObject components beneath it. Refresh
 * gathers the VisibleObjects, has each record its renderers' lightmap data, and snapshots the
 * global RenderSettings into RSSave. LoadRenderSettings writes that snapshot back and asks Unity
 * to update environment lighting. CreateAllVisibleObjs and DestoryAllVisibleObjs hand a load or
 * unload to each VisibleObject, collecting them first when none are cached.
 */
using UnityEngine;
using Base;
using System.IO;
using System;

public class SceneSetting:MonoBehaviour
{
    /// <summary>
    /// Read only in Awake, so changing it afterwards has no effect on this instance.
    /// </summary>
    public bool IfDontDestroyOnLoad;
    public Transform RealtimeLightRoot;

    /// <summary>
    /// Because the class is serializable, the snapshot is stored with the component and can be
    /// loaded without calling SaveRenderSettings in the same session.
    /// </summary>
    public RenderSettingsSave RSSave = new RenderSettingsSave();

    /// <summary>
    /// Cache filled by Refresh, or on first use by the create and destroy methods.
    /// </summary>
    VisibleObject[] _visibleObjs;

    void Awake()
    {
        if(IfDontDestroyOnLoad)
        {
            DontDestroyOnLoad(this);
        }
    }

    public void Refresh()
    {
        // Collected again on each call so newly added objects are included. By default
        // GetComponentsInChildren also returns a VisibleObject on this object itself, but skips
        // inactive ones.
        _visibleObjs = transform.GetComponentsInChildren<VisibleObject>();
        for(int i=0;i<_visibleObjs.Length;i++)
        {
            _visibleObjs[i].Refresh();
        }

        // Saving right after the per-object refresh captures renderer lightmap data and global
        // lighting at the same moment.
        SaveRenderSettings();
    }

    public void SaveRenderSettings()
    {
        RSSave.ambientEquatorColor = RenderSettings.ambientEquatorColor;
        RSSave.ambientGroundColor = RenderSettings.ambientGroundColor;
        RSSave.ambientIntensity = RenderSettings.ambientIntensity;
        RSSave.ambientLight = RenderSettings.ambientLight;
        RSSave.ambientMode = RenderSettings.ambientMode;
        RSSave.ambientProbe = RenderSettings.ambientProbe;
        RSSave.ambientSkyColor = RenderSettings.ambientSkyColor;
        RSSave.customReflection = RenderSettings.customReflection;
        RSSave.defaultReflectionMode = RenderSettings.defaultReflectionMode;
        RSSave.defaultReflectionResolution = RenderSettings.defaultReflectionResolution;
        RSSave.flareFadeSpeed = RenderSettings.flareFadeSpeed;
        RSSave.flareStrength = RenderSettings.flareStrength;
        RSSave.fog = RenderSettings.fog;
        RSSave.fogColor = RenderSettings.fogColor;
        RSSave.fogDensity = RenderSettings.fogDensity;
        RSSave.fogEndDistance = RenderSettings.fogEndDistance;
        RSSave.fogMode = RenderSettings.fogMode;
        RSSave.fogStartDistance = RenderSettings.fogStartDistance;
        RSSave.haloStrength = RenderSettings.haloStrength;
        RSSave.reflectionBounces = RenderSettings.reflectionBounces;
        RSSave.reflectionIntensity = RenderSettings.reflectionIntensity;
        RSSave.skybox = RenderSettings.skybox;
    }

    /// <summary>
    /// Overwrites the global settings with every value SaveRenderSettings captures. If no snapshot
    /// was ever saved or serialized, these are the class defaults, such as a null skybox and zeroed
    /// colors.
    /// </summary>
    public void LoadRenderSettings()
    {
        RenderSettings.ambientEquatorColor = RSSave.ambientEquatorColor;
        RenderSettings.ambientGroundColor = RSSave.ambientGroundColor;
        RenderSettings.ambientIntensity = RSSave.ambientIntensity;
        RenderSettings.ambientLight = RSSave.ambientLight;
        RenderSettings.ambientMode = RSSave.ambientMode;
        RenderSettings.ambientProbe = RSSave.ambientProbe;
        RenderSettings.ambientSkyColor = RSSave.ambientSkyColor;
        RenderSettings.customReflection = RSSave.customReflection;
        RenderSettings.defaultReflectionMode = RSSave.defaultReflectionMode;
        RenderSettings.defaultReflectionResolution = RSSave.defaultReflectionResolution;
        RenderSettings.flareFadeSpeed = RSSave.flareFadeSpeed;
        RenderSettings.flareStrength = RSSave.flareStrength;
        RenderSettings.fog = RSSave.fog;
        RenderSettings.fogColor = RSSave.fogColor;
        RenderSettings.fogDensity = RSSave.fogDensity;
        RenderSettings.fogEndDistance = RSSave.fogEndDistance;
        RenderSettings.fogMode = RSSave.fogMode;
        RenderSettings.fogStartDistance = RSSave.fogStartDistance;
        RenderSettings.haloStrength = RSSave.haloStrength;
        RenderSettings.reflectionBounces = RSSave.reflectionBounces;
        RenderSettings.reflectionIntensity = RSSave.reflectionIntensity;
        RenderSettings.skybox = RSSave.skybox;

        // Asks Unity to update the environment lighting, so the restored ambient, reflection and
        // skybox values take effect.
        DynamicGI.UpdateEnvironment();
    }

    public void CreateAllVisibleObjs(Action<GameObject> perGoCreated)
    {
        // Only an empty or missing cache triggers a lookup, so a scene with no VisibleObjects is
        // searched again on every call.
        if (_visibleObjs == null || _visibleObjs.Length == 0)
        {
            _visibleObjs = transform.GetComponentsInChildren<VisibleObject>();
        }
        if (_visibleObjs == null)
        {
            Debug.Log("There is no VisibleObject");
            return;
        }
        for (int i = 0; i < _visibleObjs.Length; i++)
        {
            // Each Create may finish later and on its own; perGoCreated runs once per object when
            // that object's child is ready, not once for the whole set.
            _visibleObjs[i].Create(perGoCreated);
        }
    }

    public void DestoryAllVisibleObjs()
    {
        if (_visibleObjs == null || _visibleObjs.Length == 0)
        {
            _visibleObjs = transform.GetComponentsInChildren<VisibleObject>();
        }
        if (_visibleObjs == null)
        {
            Debug.Log("There is no VisibleObject");
            return;
        }
        for (int i = 0; i < _visibleObjs.Length; i++)
        {
            // Each VisibleObject removes its loaded child immediately, and the cached array is
            // kept for later calls.
            _visibleObjs[i].Destroy();
        }
    }
}
