/*
 * Three tests cover the scene code: SceneSetting creating, refreshing and destroying a lightmapped
 * VisibleObject on the engine host, NPCSpawnSetting.Clone, and StateMachine transitions. Recorder
 * writes each state callback as its name plus the state id, so states that share one list leave a
 * single call order that one assertion can check.
 */
using System.Collections.Generic;
using Base;
using UnityEngine;
using Xunit;

public class SceneTests
{
    /// <summary>
    /// Recorders that share the same list interleave their entries; a recorder given a list of its
    /// own leaves nothing the assertions can see.
    /// </summary>
    private class Recorder : State
    {
        public readonly List<string> Calls;

        public Recorder(int id, List<string> calls) : base(id)
        {
            Calls = calls;
        }

        public override void Enter() => Calls.Add("Enter" + Id);
        public override void Exit() => Calls.Add("Exit" + Id);
        public override void OnIdle() => Calls.Add("Idle" + Id);
        public override void OnRefreshLanguage() => Calls.Add("Language" + Id);
        public override void OnRefreshAudio() => Calls.Add("Audio" + Id);
        public override void OnRefreshGraphic() => Calls.Add("Graphic" + Id);
    }

    // VisibleObject loads its "Level/..." asset on a later frame, once when asked twice, names the child without
    // "(Clone)", re-applies the recorded lightmap data; SceneSetting.Refresh records it again with the render settings;
    // Destroy empties it and the next Create loads again.
    [Fact]
    public void VisibleObjectsLoadWithTheirLightmapsAndAreRefreshedAndDestroyed()
    {
        // The engine and game state is static, so Reset starts from an empty player loop and a
        // fresh App.
        World.Reset();
        GameObject asset = new GameObject("Road01");
        World.Child(asset.transform, "Tree").gameObject.AddComponent<MeshRenderer>();
        Resources.Register("Level/Road01", asset);
        SceneSetting setting = new GameObject("Area").AddComponent<SceneSetting>();
        VisibleObject block = World.Child(setting.transform, "Block").gameObject.AddComponent<VisibleObject>();
        block.DataName = "Level/Road01";
        // The entry's name is a path under the block: the clone named "Road01", then its child
        // "Tree".
        block.RendererInfos.Add(new RendererInfo { Name = "Road01/Tree", LightmapIndex = 3, LightmapScaleOffset = new Vector4(0.5f, 0.5f, 0.1f, 0.2f) });
        List<GameObject> created = new List<GameObject>();

        // Neither call reports anything before a frame runs, but after one frame both report the
        // same object, so one load serves both requests.
        setting.CreateAllVisibleObjs(created.Add);
        setting.CreateAllVisibleObjs(created.Add);
        Assert.Empty(created);
        Assert.False(block.Created);
        PlayerLoop.Frame(World.FrameTime);
        Core.Update();
        Assert.Equal(1, block.transform.childCount);
        Assert.Equal(2, created.Count);
        Assert.Same(created[0], created[1]);
        Assert.Equal("Road01", created[0].name);
        Assert.True(block.Created);
        // This lookup works only because the clone is named "Road01" without the "(Clone)" suffix.
        MeshRenderer tree = block.transform.Find("Road01/Tree").GetComponent<MeshRenderer>();
        Assert.Equal(3, tree.lightmapIndex);
        Assert.Equal(new Vector4(0.5f, 0.5f, 0.1f, 0.2f), tree.lightmapScaleOffset);

        // Setting the live renderer to 5 shows that Refresh reads the values back from the
        // renderers rather than keeping the recorded 3.
        tree.lightmapIndex = 5;
        Material sky = new Material(Shader.Find("Skybox/Procedural"));
        RenderSettings.fogColor = Color.red;
        RenderSettings.skybox = sky;
        setting.Refresh();
        // Assert.Single also shows that Refresh replaces the entry for this renderer rather than
        // adding a second one.
        Assert.Equal(5, Assert.Single(block.RendererInfos).LightmapIndex);
        Assert.Equal(Color.red, setting.RSSave.fogColor);
        Assert.Same(sky, setting.RSSave.skybox);
        Assert.Equal("Road01/Tree", block.RendererInfos[0].Name);
        // The block is already created, so the callback comes at once with the existing child: the
        // count goes from 2 to 3 with no frame run.
        setting.CreateAllVisibleObjs(created.Add);
        Assert.Equal(3, created.Count);
        Assert.Same(created[0], created[2]);

        // After the block is emptied, Created is false, so the next Create has to load again and
        // needs another frame.
        setting.DestoryAllVisibleObjs();
        Assert.Equal(0, block.transform.childCount);
        Assert.False(block.Created);
        setting.CreateAllVisibleObjs(created.Add);
        PlayerLoop.Frame(World.FrameTime);
        Core.Update();
        // The new instance gets 5, the value Refresh recorded, so the recorded lightmap data
        // outlives the destroyed instance.
        Assert.Equal(5, block.transform.Find("Road01/Tree").GetComponent<MeshRenderer>().lightmapIndex);
    }

    // Clone copies every spawn value.
    [Fact]
    public void NPCSpawnSettingCloneCopiesEveryValue()
    {
        // Each field gets a different value, so a value copied into the wrong field shows up in
        // the comparison below.
        NPCSpawnSetting source = new NPCSpawnSetting { OneWay = false, Interval = 1, ReverseInterval = 2, NpcAIChangeLaneTime = 3, ReverseSpeedMax = 4, NpcTrafficSpeedMax = 5, NpcExtRacingSpeedMax = 6 };
        NPCSpawnSetting copy = new NPCSpawnSetting();
        copy.Clone(source);
        // The expected numbers are float literals because boxed values must match in type as well
        // as in value.
        Assert.Equal(new object[] { false, 1f, 2f, 3f, 4f, 5f, 6f },
            new object[] { copy.OneWay, copy.Interval, copy.ReverseInterval, copy.NpcAIChangeLaneTime, copy.ReverseSpeedMax, copy.NpcTrafficSpeedMax, copy.NpcExtRacingSpeedMax });
    }

    // The state machine keeps the first state of an id, exits before entering, ignores unknown ids,
    // idles the current state and refreshes every registered one.
    [Fact]
    public void StateMachineChangesAndRefreshesStates()
    {
        List<string> calls = new List<string>();
        StateMachine machine = new StateMachine();
        machine.RegisterState(new Recorder(1, calls));
        machine.RegisterState(new Recorder(2, calls));
        // This second id-2 state writes to its own list, so its absence from calls proves that the
        // first registration of an id is kept.
        machine.RegisterState(new Recorder(2, new List<string>()));
        machine.RegisterState(new Recorder(3, calls));
        // With state 3 unregistered, no refresh reaches it, and the expected list has no entry for
        // id 3.
        machine.UnregisterState(3);

        machine.ChangeState(1);
        // Unknown id 7 causes no Exit1, so state 1 stays current and receives the OnIdle that
        // follows.
        machine.ChangeState(7);
        machine.OnIdle();
        machine.ChangeState(2);
        // Each refresh reaches every registered state in order, 1 then 2, whichever state is
        // current.
        machine.OnRefreshLanguage();
        machine.OnRefreshAudio();
        machine.OnRefreshGraphic();

        Assert.Equal(2, machine.CurStateId);
        Assert.Equal(new[] { "Enter1", "Idle1", "Exit1", "Enter2", "Language1", "Language2", "Audio1", "Audio2", "Graphic1", "Graphic2" }, calls);
    }
}
