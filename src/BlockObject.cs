/*
 * Sets up one road block under a SceneSetting parent. Init caches the parent's SceneSetting, the
 * child roadway, an "EndPoint" child and an optional "SceneHide" child, then marks the block as
 * initialized. ToggleSceneHide and SetReflectTexture use those cached references, so Init has to
 * run before either of them.
 */
using UnityEngine;

public class BlockObject : MonoBehaviour
{
    //---------------------------------------------Public------------------------------------------
    public bool IsInit = false;

    public Transform ThisTransform;
    public SceneSetting ParentSceneSetting;
    public InfiniteRoadway Roadway;
    public Transform EndPoint;

    public GameObject SceneHideObj;
    void Start()
    {
    }
    public void Init()
    {
        ThisTransform = transform;
        ParentSceneSetting = ThisTransform.parent.GetComponent<SceneSetting>();
        // The cast throws if the child Roadway is not an InfiniteRoadway. The back link is set
        // before Roadway.Init runs, so the roadway already has its block when it initializes.
        Roadway = (InfiniteRoadway)ThisTransform.GetComponentInChildren<Roadway>();
        Roadway.ParentBlock = this;
        Roadway.Init();
        EndPoint = ThisTransform.Find("EndPoint");

        Transform SceneHideObjTrans = ThisTransform.Find("SceneHide");
        if(SceneHideObjTrans != null)
        {
            SceneHideObj = SceneHideObjTrans.gameObject;
        }

        IsInit = true;
    }

    /// <summary>
    /// SetActive is called only when the state actually changes. Without a SceneHide child this
    /// does nothing.
    /// </summary>
    public void ToggleSceneHide(bool on)
    {
        if(SceneHideObj != null)
        {
            if (on)
            {
                if (!SceneHideObj.activeSelf)
                {
                    SceneHideObj.SetActive(true);
                }
            }
            else
            {
                if (SceneHideObj.activeSelf)
                {
                    SceneHideObj.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Relies on ThisTransform, which Init sets. Each material under "Scene/Static" whose shader
    /// name contains the reflection shader name gets refTex as _ReflectionTex; other materials are
    /// left alone.
    /// </summary>
    public void SetReflectTexture(Texture refTex)
    {
        Transform staticTf = ThisTransform.Find("Scene/Static");
        if(staticTf != null)
        {
            MeshRenderer[] Renderers = staticTf.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < Renderers.Length; i++)
            {
                for (int j = 0; j < Renderers[i].materials.Length; j++)
                {
                    if (Renderers[i].materials[j].shader.name.Contains("RealtimeReflectionInWaterFlow"))
                    {
                        Renderers[i].materials[j].SetTexture("_ReflectionTex", refTex);
                    }
                }
            }
        }
    }
}
