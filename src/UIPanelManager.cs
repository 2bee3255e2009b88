/*
 * Registry of UI panels by id on top of the framework view. Init must run first to find the panel
 * root under GUIRoot/Canvas/Panels, which UIPanel uses to find or parent panel objects. AddPanel
 * registers a panel as a mediator and starts its creation, and RemovePanel undoes both. Show and
 * hide calls reach only added panels, and idle ticks reach only panels now showing.
 */
using UnityEngine;
using Base;
using System.Collections.Generic;

public class UIPanelManager
{
    public Transform PanelRoot;
    public string AssetPrefix = @"UI/";
    public string AnimatorParam_ShowHide = "Show";

    private Dictionary<int, UIPanel> _panels = new Dictionary<int, UIPanel>();

    public void Init()
    {
        PanelRoot = GameObject.Find("GUIRoot/Canvas/Panels").transform;
    }

    public void AddPanel(UIPanel panel)
    {
        // A panel whose id is already added is ignored, including a different instance with that
        // id.
        if (_panels.ContainsKey(panel.Id))
        {
            return;
        }

        Framework.View.RegisterMediator(panel);

        panel.Add();

        _panels[panel.Id] = panel;
    }

    public void RemovePanel(int panelID)
    {
        if (_panels.ContainsKey(panelID))
        {
            UIPanel panel = _panels[panelID];
            // The panel's object is removed before the mediator is unregistered, so OnRemove still
            // runs while the panel is registered.
            panel.Remove();

            Framework.View.UnregisterMediator(panelID);

            _panels.Remove(panelID);
        }
    }

    public void ShowPanel(int panelID)
    {
        if (_panels.ContainsKey(panelID))
        {
            _panels[panelID].Show();
        }
    }

    public void HidePanel(int panelID)
    {
        if (_panels.ContainsKey(panelID))
        {
            _panels[panelID].Hide();
        }
    }

    public UIPanel GetPanel(int panelID)
    {
        if (_panels.ContainsKey(panelID))
        {
            return _panels[panelID];
        }

        return null;
    }

    public void HideAllPanel()
    {
        // Loops over a copy of the ids rather than the live key collection.
        List<int> panelIDs = new List<int>(_panels.Keys);
        for (int i = 0; i < panelIDs.Count; i++)
        {
            if (_panels[panelIDs[i]].IsShowing)
            {
                _panels[panelIDs[i]].Hide();
            }
        }
    }

    public void OnIdle()
    {
        List<int> panelIDs = new List<int>(_panels.Keys);
        for (int i = 0; i < panelIDs.Count; i++)
        {
            if (_panels[panelIDs[i]].IsShowing)
            {
                _panels[panelIDs[i]].OnIdle();
            }
        }
    }
}
