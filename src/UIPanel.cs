/*
 * Base mediator for one UI panel whose GameObject sits under the panel root held by
 * Game.UIPanelMgr. Add makes sure the object exists, then calls OnAdd. Create reuses an object
 * already under the root with the name AssetName, or else loads the prefab asynchronously, and
 * OnCreate instantiates it and runs the stored callback. Show and Hide toggle the object or its
 * Animator's show flag and then call OnShow or OnHide; both need the object to exist. Remove calls
 * OnRemove, then destroys the object.
 */
using UnityEngine;
using Base;
using System.Collections.Generic;

public class UIPanel : Mediator
{
    public string AssetName = string.Empty;
    public bool IsShowing = false;

    protected Transform PanelObj;
    protected Animator AnimatorScript;

    /// <summary>
    /// Callback from the latest Create call, kept in a field because OnCreate runs later, from the
    /// asset load callback.
    /// </summary>
    protected System.Action _onCompleted;

    public UIPanel(int id, string assetName)
        : base(id)
    {
        AssetName = assetName;
    }

    public override List<int> ObserveDataIDs()
    {
        return base.ObserveDataIDs();
    }

    public void Add()
    {
        if (PanelObj != null)
        {
            OnAdd();
        }
        else
        {
            // OnAdd waits until the panel object exists, which can be in a later frame after an
            // async load.
            Create(() =>
            {
                OnAdd();
            });
        }
    }

    public void Remove()
    {
        if (PanelObj != null)
        {
            OnRemove();
            // PanelObj is not cleared, but Unity's == treats a destroyed object as null, so a
            // later Add creates the panel again.
            Object.DestroyImmediate(PanelObj.gameObject);
        }
    }

    public void Show()
    {
        if (PanelObj != null)
        {
            if (!PanelObj.gameObject.activeSelf)
            {
                PanelObj.gameObject.SetActive(true);
            }

            if (AnimatorScript != null)
            {
                AnimatorScript.SetBool(Game.UIPanelMgr.AnimatorParam_ShowHide, true);
            }

            IsShowing = true;
            OnShow();
        }
        else
        {
            Debug.LogError("Error !  Panel has not Init " + this.AssetName);
        }
    }

    public void Hide()
    {
        if (PanelObj != null)
        {
            if (AnimatorScript != null)
            {
                // With an Animator, hiding only clears the show parameter and leaves the object
                // active, so the animation handles visibility; without one, the object is
                // deactivated at once.
                AnimatorScript.SetBool(Game.UIPanelMgr.AnimatorParam_ShowHide, false);   
            }
            else
            {
                if (PanelObj.gameObject.activeSelf)
                {
                    PanelObj.gameObject.SetActive(false);
                }
            }

            IsShowing = false;
            OnHide();
        }
        else
        {
            Debug.LogError("Error !  Panel has not Init " + this.AssetName);
        }
    }

    public virtual void OnIdle()
    {

    }

    protected virtual void OnAdd()
    {
    }

    protected virtual void OnRemove()
    {
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnHide()
    {

    }

    protected virtual void Create(System.Action onCompleted)
    {
        _onCompleted = onCompleted;
        if (PanelObj != null)
        {
            if (_onCompleted != null)
            {
                _onCompleted();
            }
            return;
        }

        PanelObj = Game.UIPanelMgr.PanelRoot.Find(AssetName);
        if (PanelObj != null)
        {
            AnimatorScript = PanelObj.GetComponent<Animator>();

            if (_onCompleted != null)
            {
                _onCompleted();
            }

            return;
        }

        Core.AssetMgr.LoadResourcesAsync(AssetPriorityLevel.Middle, Game.UIPanelMgr.AssetPrefix + AssetName, (lor) =>
        {
            // The panel comes back through AsyncState, passed as this below, so the callback
            // reaches its owner without capturing it.
            UIPanel mediator = lor.AsyncState as UIPanel;
            mediator.OnCreate(lor.Obj);
        }, this);
    }

    public void OnCreate(UnityEngine.Object obj)
    {
        PanelObj = (UnityEngine.Object.Instantiate(obj) as GameObject).transform;
        // Strips the seven-character "(Clone)" suffix Unity adds to instantiated copies, so the
        // name matches AssetName for later Find calls.
        PanelObj.name = PanelObj.name.Substring(0, PanelObj.name.Length - 7); // Clone
        PanelObj.SetParent(Game.UIPanelMgr.PanelRoot);
        // After parenting, the local transform is reset so the panel sits at the root's origin,
        // unrotated, at unit scale.
        PanelObj.localPosition = Vector3.zero;
        PanelObj.localRotation = Quaternion.identity;
        PanelObj.localScale = Vector3.one;

        AnimatorScript = PanelObj.GetComponent<Animator>();

        if (_onCompleted != null)
        {
            _onCompleted();
        }
    }
}
