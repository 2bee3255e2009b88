/*
 * Loads a prefab named by DataName as this object's child on demand and puts baked lightmap data
 * back on its renderers. Refresh records, for each renderer under the current child, its path
 * relative to this object plus its lightmap index and scale-offset. Create loads the bundle
 * asynchronously, instantiates it here and matches renderers by that same path to reapply the
 * values. Destroy removes the child immediately. An existing first child is always treated as the
 * loaded content.
 */
using Base;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class VisibleObject : MonoBehaviour
{
    Transform _transform;
    bool _created = false;

    [SerializeField]
    public string DataName = "Level/Prefab";

    [SerializeField]
    public List<RendererInfo> RendererInfos = new List<RendererInfo>();

    /// <summary>
    /// Derived from the hierarchy on each read. For example, with DataName "Level/Prefab", a child
    /// named "Prefab" placed by hand makes this true, and removing all children turns it back to
    /// false.
    /// </summary>
    public bool Created
    {
        get
        {
            if(_transform == null)
            {
                _transform = transform;
            }
            if(!_created && _transform.childCount > 0 && DataName.EndsWith(_transform.GetChild(0).name))
            {
                _created = true;
            }

            if(_created && _transform.childCount == 0)
            {
                _created = false;
            }
            return _created;
        }
    }

    /// <summary>
    /// When a child already exists, the callback gets it at once and nothing is loaded.
    /// </summary>
    public void Create(Action<GameObject> onCompleted)
    {
        if(_transform == null)
        {
            _transform = transform;
        }

        if(_transform.childCount > 0)
        {
            if(onCompleted != null)
            {
                onCompleted(_transform.GetChild(0).gameObject);
            }
            return;
        }
        // The child count stays zero until this load completes, so a repeated call starts another
        // load; a load that finishes after another one made the child hands on that child.
        Core.AssetMgr.LoadBundleAsync(AssetPriorityLevel.Middle, DataName, (LoadObjectResult lor) =>
        {
            if (_transform.childCount > 0)
            {
                if (onCompleted != null)
                {
                    onCompleted(_transform.GetChild(0).gameObject);
                }
            }
            else if (lor.Obj != null)
            {
                GameObject obj = GameObject.Instantiate(lor.Obj) as GameObject;
                // Strips the "(Clone)" suffix that Instantiate adds, so the recorded paths and the
                // name check in Created match the prefab name.
                obj.name = obj.name.Substring(0, obj.name.LastIndexOf("(Clone)"));
                // Setting parent keeps the world pose, so the local position and rotation are
                // reset afterwards to place the prefab at this object's origin.
                obj.transform.parent = _transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;

                Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
                for (int i=0;i< renderers.Length; i++)
                {
                    // Example: a renderer named Wheel under Body under Prefab under this object.
                    // The path builds as "/Wheel", then "/Body/Wheel", then "/Prefab/Body/Wheel",
                    // and the walk stops at this object, giving "Prefab/Body/Wheel".
                    string name = GetGameObjectFullName(renderers[i].gameObject, _transform);
                    RendererInfo rendererInfo = null;
                    // Linear search that takes the first matching entry. Renderers with no
                    // recorded entry keep the prefab's own lightmap settings.
                    for(int j=0;j< RendererInfos.Count; j++)
                    {
                        if (RendererInfos[j].Name == name)
                        {
                            rendererInfo = RendererInfos[j];
                            break;
                        }
                    }
                    if(rendererInfo != null)
                    {
                        renderers[i].lightmapIndex = rendererInfo.LightmapIndex;
                        renderers[i].lightmapScaleOffset = rendererInfo.LightmapScaleOffset;
                    }
                }

                _created = true;

                if (onCompleted != null)
                {
                    onCompleted(obj);
                }
            }
        }, null);
    }

    public void Destroy()
    {
        if (_transform == null)
        {
            _transform = transform;
        }

        if (_transform.childCount > 0)
        {
            // DestroyImmediate removes the child now rather than at the end of the frame, so
            // childCount is already lower when this returns. Only the first child is removed.
            DestroyImmediate(_transform.GetChild(0).gameObject);
        }

        _created = false;
    }

    public void Refresh()
    {
        if(_transform == null)
        {
            _transform = transform;
        }

        if (_transform.childCount > 0)
        {
            // The list is cleared only when a child exists; with no child, the old entries are
            // kept for a later Create.
            RendererInfos.Clear();

            GameObject obj = _transform.GetChild(0).gameObject;
            Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                RendererInfo renderObjInfo = new RendererInfo();
                renderObjInfo.Name = GetGameObjectFullName(renderers[i].gameObject, _transform);
                renderObjInfo.LightmapIndex = renderers[i].lightmapIndex;
                renderObjInfo.LightmapScaleOffset = renderers[i].lightmapScaleOffset;

                RendererInfos.Add(renderObjInfo);
            }
        }
    }

    void Start ()
    {
        _created = false;
        _transform = transform;
    }

    void Update ()
    {
	}

    /// <summary>
    /// Walks up to the scene root. For example, B under A under Root gives "Root/A/B".
    /// </summary>
    public string GetGameObjectFullName(GameObject obj)
    {
        string full_name = "/" + obj.name;
        while (obj.transform.parent != null)
        {
            obj = obj.transform.parent.gameObject;
            full_name = "/" + obj.name + full_name;
        }
        full_name = full_name.Substring(1);

        return full_name;
    }
    /// <summary>
    /// root must be an ancestor of obj, since the walk stops only when it reaches root; root's own
    /// name is left out of the path.
    /// </summary>
    public string GetGameObjectFullName(GameObject obj, Transform root)
    {
        string full_name = "/" + obj.name;
        while (obj.transform.parent != root)
        {
            obj = obj.transform.parent.gameObject;
            full_name = "/" + obj.name + full_name;
        }
        full_name = full_name.Substring(1);

        return full_name;
    }
}
