/*
 * Tests for UIPanelMgr, UIEventListener and the Lua-driven TestFramework buttons. Panel records
 * each lifecycle hook by name, so the assertions check the exact order of calls. Panels and Frame
 * give the UI tests a panel parent and a way to finish pending loads.
 */
using System.Collections.Generic;
using Base;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests
{
    private class Panel : UIPanel
    {
        public readonly List<string> Calls = new List<string>();

        public Panel(int id, string assetName) : base(id, assetName)
        {
        }

        public override void OnUnregister() => Calls.Add("Unregister");
        public override void OnIdle() => Calls.Add("Idle");
        public override void OnNotified(int dataID) => Calls.Add("Notified");
        protected override void OnAdd() => Calls.Add("Add");
        protected override void OnShow() => Calls.Add("Show");
        protected override void OnHide() => Calls.Add("Hide");
        protected override void OnRemove() => Calls.Add("Remove");
    }

    /// <summary>
    /// The GUIRoot/Canvas/Panels hierarchy is built before Framework.Init and Game.Init(null), so
    /// the panel manager starts with that parent in the scene.
    /// </summary>
    private static Transform Panels()
    {
        Transform panels = World.Child(World.Child(new GameObject("GUIRoot").transform, "Canvas"), "Panels");
        Framework.Init();
        Game.Init(null);
        return panels;
    }

    /// <summary>
    /// One player-loop frame followed by Core.Update is what lets a pending "UI/&lt;name&gt;" load
    /// finish.
    /// </summary>
    private static void Frame()
    {
        PlayerLoop.Frame(World.FrameTime);
        Core.Update();
    }

    // A panel found under GUIRoot/Canvas/Panels and one loaded from "UI/<name>" are added, shown, hidden and removed.
    [Fact]
    public void PanelsAreFoundOrLoadedThenShownHiddenAndRemoved()
    {
        World.Reset();
        Transform panels = Panels();
        World.Child(panels, "Found");
        GameObject asset = new GameObject("Shop");
        World.Child(asset.transform, "Buy");
        Resources.Register("UI/Shop", asset);
        // "Found" already sits under Panels, so adding it records "Add" at once. "Shop" has to be
        // loaded, so its "Add" waits for a frame.
        Panel found = new Panel(1, "Found");
        Panel loaded = new Panel(2, "Shop");

        Game.UIPanelMgr.AddPanel(found);
        Game.UIPanelMgr.AddPanel(loaded);
        Assert.Equal(new[] { "Add" }, found.Calls);
        Assert.Empty(loaded.Calls);
        Frame();
        // The loaded copy sits under Panels, named "Shop" and carrying the asset's child "Buy".
        Transform shop = panels.Find("Shop");
        Assert.NotNull(shop.Find("Buy"));
        Assert.Equal(new[] { "Add" }, loaded.Calls);

        // Deactivating the object first shows that ShowPanel activates it again itself.
        shop.gameObject.SetActive(false);
        Game.UIPanelMgr.ShowPanel(2);
        Assert.True(shop.gameObject.activeSelf && loaded.IsShowing);
        Game.UIPanelMgr.HidePanel(2);
        Assert.False(shop.gameObject.activeSelf || loaded.IsShowing);

        // RemovePanel destroys the panel's object, calls OnRemove and then OnUnregister, and
        // leaves GetPanel(2) returning null.
        Game.UIPanelMgr.RemovePanel(2);
        Assert.Null(panels.Find("Shop"));
        Assert.Equal(new[] { "Add", "Show", "Hide", "Remove", "Unregister" }, loaded.Calls);
        Assert.Null(Game.UIPanelMgr.GetPanel(2));
    }

    // An Animator panel shows and hides through its "Show" bool staying active; HideAllPanel and OnIdle reach only showing panels; an id is added once.
    [Fact]
    public void AnimatedPanelsHideAllAndIdleOnlyWhileShowing()
    {
        World.Reset();
        Transform panels = Panels();
        Animator animator = World.Child(panels, "Animated").gameObject.AddComponent<Animator>();
        World.Child(panels, "Plain");
        Panel animated = new Panel(1, "Animated");
        Panel plain = new Panel(2, "Plain");
        Game.UIPanelMgr.AddPanel(animated);
        Game.UIPanelMgr.AddPanel(plain);
        // A second panel with id 1 is ignored: GetPanel(1) still returns the first one at the end.
        Game.UIPanelMgr.AddPanel(new Panel(1, "Plain"));

        // For a panel whose object has an Animator, showing sets the Animator's "Show" bool.
        Game.UIPanelMgr.ShowPanel(1);
        Assert.True(animator.GetBool("Show"));
        // The plain panel was never shown, so OnIdle reaches only the animated one.
        Game.UIPanelMgr.OnIdle();
        Assert.Contains("Idle", animated.Calls);
        Assert.DoesNotContain("Idle", plain.Calls);

        // Hiding the animated panel clears its "Show" bool and leaves its object active; the plain
        // panel was never shown and gets no Hide.
        Game.UIPanelMgr.HideAllPanel();
        Assert.False(animator.GetBool("Show") || animated.IsShowing);
        Assert.True(animator.gameObject.activeSelf);
        Assert.DoesNotContain("Hide", plain.Calls);
        Assert.Same(animated, Game.UIPanelMgr.GetPanel(1));
    }

    // GetButton reuses one listener per button, which forwards each click with the button's transform.
    [Fact]
    public void ButtonListenerForwardsClicksWithTheButtonTransform()
    {
        World.Reset();
        Button button = new GameObject("Play").AddComponent<Button>();
        List<Transform> clicks = new List<Transform>();
        UIEventListener.GetButton(button).onClickEvent += clicks.Add;
        // The second GetButton returns the listener component the first call added, so the handler
        // attached earlier is kept.
        Assert.Same(UIEventListener.GetButton(button), button.GetComponent<ButtonEventListener>());
        World.Frames(1);

        // Invoking onClick directly goes through the listener, which passes the button's own
        // transform exactly once.
        button.onClick.Invoke();
        Assert.Equal(new[] { button.transform }, clicks);
    }

    // TestFramework's buttons, drawn by the Test component in a game started on the Lua path, register the data and
    // both mediators, and Notify tells the observing mediators; after Unregister TestMediator1 only TestMediator2 is told.
    [Fact]
    public void TestFrameworkButtonsRegisterAndNotifyTheObservingMediators()
    {
        // The game is started on the Lua path and run for three frames, then the Test component
        // gets one frame before the buttons are clicked.
        World.Reset();
        World.Startup(true);
        World.Frames(3);
        new GameObject("Test").AddComponent<Test>();
        World.Frames(1);

        string log = World.Log(() =>
        {
            // The clicks share x = 90, and each y picks a button in GUI pixels from the top. The
            // button at 225 is left out here and clicked in the second batch.
            World.Click(90, 125);
            World.Click(90, 175);
            World.Click(90, 275);
            World.Click(90, 325);
        });
        Assert.Contains("TestData1:OnRegister", log);
        Assert.Contains("TestData2:OnRegister", log);
        Assert.Contains("TestMediator1.OnNotified : TestData1", log);
        Assert.Contains("TestMediator2.OnNotified : TestData1", log);

        // Reassigning log captures only the second batch. Clicking 325 produced notifications in
        // the first batch, so the OnUnregister line comes from the button at 225.
        log = World.Log(() =>
        {
            World.Click(90, 225);
            World.Click(90, 325);
        });
        Assert.Contains("TestMediator1:OnUnregister", log);
        Assert.DoesNotContain("TestMediator1.OnNotified", log);
        Assert.Contains("TestMediator2.OnNotified : TestData1", log);
    }
}
