/*
 * Checks Car end to end through the World helpers. Each test resets World, builds a road and a car
 * model, and creates a Car through CarManager. It then advances the scene with World.Drive and
 * reads the car's transforms, status, lights, effects and audio sources. Resources, models and
 * input axes are registered in shared scene state, so every test calls World.Reset before it
 * registers anything. MarkPosition reaches into private state by reflection, so it depends on
 * FxTyreSkidmark's field names.
 */
using System.Collections.Generic;
using System.Reflection;
using Base;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class CarTests
{
    // A road of four blocks (no axes after World.Reset) and the model "Car/Racer"; the car is made by CreateCar from the setting.
    private static Car Create(CarSetting setting, GameObject model = null)
    {
        World.Road(4, 200, PassModeTemplate.NCd_NCp_NTp);
        // The model argument is only tested for null. A caller that passes a model must already
        // have registered it with World.CarModel("Racer"), as the invincible and effect tests do,
        // so that their added Animator or slot is not replaced by a fresh model.
        if (model == null)
        {
            World.CarModel("Racer");
        }
        // Any AssetName in the caller's setting is overwritten, so every car made here loads the
        // Racer model.
        setting.AssetName = "Car/Racer";
        return CarManager.Instance.GetCar(CarManager.Instance.CreateCar(setting));
    }

    private static Animator Light(Car car, string name)
    {
        return car.TfBody.Find("light/" + name).GetComponent<Animator>();
    }

    // Where the skid mark at index was laid (FxTyreSkidmark keeps its segments to itself).
    private static Vector3 MarkPosition(FxTyreSkidmark marks, int index)
    {
        // The segments' element type is reached only through reflection, so the array is read as
        // System.Array and each segment's Position is read with GetField. If _marks or Position is
        // renamed, GetField returns null and the GetValue call after it throws a
        // NullReferenceException.
        System.Array segments = (System.Array)typeof(FxTyreSkidmark).GetField("_marks", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(marks);
        object segment = segments.GetValue(index);
        return (Vector3)segment.GetType().GetField("Position").GetValue(segment);
    }

    // CreateCar assembles the model: wheel pivots, the paint on the renderer's own material, the layers; the car
    // stands in the start lane at the road's start.
    [Fact]
    public void CreateCarAssemblesWheelsPaintAndLayers()
    {
        World.Reset();
        Car car = Create(new CarSetting { IsPlayer = true, PaintColor = Color.red });
        // The NPC is created directly rather than through Create, so it reuses the road from the
        // first call and keeps IsPlayer false. That gives it the NPC parent and the car layer
        // instead of the player's.
        Car npc = CarManager.Instance.GetCar(CarManager.Instance.CreateCar(new CarSetting { AssetName = "Car/Racer", PaintColor = Color.blue }));

        Assert.Equal("Car_" + car.UID, car.name);
        Assert.Same(Game.App.DP_Player, car.transform.parent);
        Assert.Same(Game.App.DP_NPC, npc.transform.parent);
        Assert.Equal("Racer", car.TfCar.name);
        Assert.Equal(4, car.D_Wheels.Count);
        Assert.Same(car.TfChassis.Find("wheel/d_wheel_rf/WheelMesh"), car.D_Wheels[1]);
        Assert.NotNull(car.D_Wheels[1].Find("wheel_lf"));
        Assert.Null(car.TfChassis.Find("wheel/wheel_lf"));
        Assert.Equal(0.6f, car.WheelDiameter, 3);
        // Renderer.material hands each renderer its own material instance, which is why two cars
        // from one model can show red and blue at the same time.
        Assert.Equal(Color.red, car.TfBody.Find("exterior/paint").GetComponent<MeshRenderer>().material.GetColor("_Color"));
        Assert.Equal(Color.blue, npc.TfBody.Find("exterior/paint").GetComponent<MeshRenderer>().material.GetColor("_Color"));
        Assert.Equal(CarManager.PlayerLayer, car.gameObject.layer);
        Assert.Equal(CarManager.PlayerLayer, car.TfCar.Find("col").gameObject.layer);
        Assert.Equal(CarManager.CarLayer, npc.TfCar.Find("col").gameObject.layer);
        // The NPC starts at lane index 1's horizontal offset, with y and z at zero, which is the
        // start of the road.
        Assert.Equal(new Vector3(InfiniteRoadway.LaneHorizontals[1], 0, 0), npc.transform.position);
    }

    // Throttle on the Vertical axis takes the car to top speed, up through every gear, the RPM following; braking slows it.
    [Fact]
    public void VerticalAxisDrivesTheCarUpThroughTheGears()
    {
        World.Reset();
        Car car = Create(new CarSetting { IsPlayer = true });
        // Throttle comes only from this registered virtual axis. It is held at 1 for the whole
        // climb, then set to -1 to brake.
        CrossPlatformInputManager.VirtualAxis vertical = new CrossPlatformInputManager.VirtualAxis("Vertical");
        CrossPlatformInputManager.RegisterVirtualAxis(vertical);
        vertical.Update(1);
        car.Play();
        List<int> gears = new List<int>();

        for (int i = 0; i < 450; i++)
        {
            World.Drive(1);
            // Gears are recorded only the first time they are seen. Each new gear must be exactly
            // one above the last one recorded, so a skipped gear fails at once, while a gear seen
            // again later is ignored.
            if (!gears.Contains(car.CurStatus.Gear))
            {
                Assert.True(gears.Count == 0 || car.CurStatus.Gear == gears[gears.Count - 1] + 1);
                gears.Add(car.CurStatus.Gear);
            }
        }

        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, gears);
        // After 450 steps the speed sits at the top speed of 50, the RPM at 6000, and gears 0 to 4
        // have all been passed in order.
        Assert.Equal(50, car.CurStatus.Speed, 3);
        Assert.Equal(6000, car.MotorRPM, 0);
        Assert.True(car.CurStatus.RunMileage > 300);

        vertical.Update(-1);
        World.Drive(90);

        // Ninety steps of braking from 50 bring the speed down to between 34 and 34.5, and the
        // gearbox drops back to gear 3.
        Assert.InRange(car.CurStatus.Speed, 34f, 34.5f);
        Assert.Equal(3, car.CurStatus.Gear);
        Assert.InRange(car.MotorRPM, 4000f, 5500f);
    }

    // ChangeLaneTask: the turn light is on while the car changes lane, and the task finishes, light off, when the change ends.
    [Fact]
    public void ChangeLaneTaskFinishesWhenTheCarArrivesInTheNextLane()
    {
        World.Reset();
        Car car = Create(new CarSetting { IsPlayer = true });
        World.Drive(1);
        car.Play();
        List<object> done = new List<object>();
        TaskManager tasks = new TaskManager();
        // With true, the assertions below expect the left turn light and a move from lane 1 to
        // lane 2. The last argument comes back as the request's AsyncState in the callback.
        ChangeLaneTask task = new ChangeLaneTask(car, true, r => done.Add(r.AsyncState), "left");
        tasks.AddTask(task);
        tasks.Start();
        int frames = 0;

        // The loop stops either when the request finishes or after 90 steps, so frames counts how
        // many updates the lane change took.
        for (; frames < 90 && !task.Request.IsDone; frames++)
        {
            tasks.Update();
            // The turn light must be on at every step until the request is done.
            Assert.True(task.Request.IsDone || Light(car, "light_turn_l").GetBool("Show"));
            World.Drive(1);
        }

        Assert.InRange(frames, 25, 35);
        Assert.Equal("left", Assert.Single(done));
        Assert.Equal(2, car.CurStatus.RoadwayLaneIndex);
        Assert.Equal(InfiniteRoadway.LaneHorizontals[2], car.CurStatus.RoadwayHorizontal);
        Assert.False(Light(car, "light_turn_l").GetBool("Show"));
    }

    // ChangeLaneLightTask keeps the turn light on for its time, then turns it off and calls back once.
    [Fact]
    public void ChangeLaneLightTaskLightsForItsTimeAndCallsBackOnce()
    {
        World.Reset();
        Car car = Create(new CarSetting { IsPlayer = true });
        World.Drive(1);
        List<object> done = new List<object>();
        // With false, the right turn light is used. With a time of 1, the light is still on after
        // 15 steps and off after 35.
        ChangeLaneLightTask task = new ChangeLaneLightTask(car, false, 1, r => done.Add(r.AsyncState), "right");

        task.Start();
        World.Drive(15);

        Assert.True(Light(car, "light_turn_r").GetBool("Show"));
        Assert.False(task.Request.IsDone);

        World.Drive(20);

        Assert.False(Light(car, "light_turn_r").GetBool("Show"));
        Assert.True(task.Request.IsDone);
        Assert.Equal("right", Assert.Single(done));
        // Calling OnCompleted a second time must not invoke the callback again.
        task.OnCompleted();
        Assert.Single(done);
    }

    // Invincible: the animator bool is set, the collider is off and nothing ahead is detected; switching back detects again.
    [Fact]
    public void ToggleInvincibleSwitchesAnimatorDetectionAndCollision()
    {
        World.Reset();
        GameObject model = World.CarModel("Racer");
        // The Animator is added before the car is created, so the car's TfCar can expose the
        // "invincible" bool that is read below.
        model.AddComponent<Animator>();
        Car car = Create(new CarSetting { IsPlayer = true }, model);
        Transform block = AreaManager.Instance.UsingBlocks[0].transform;
        GameObject[] walls = { World.Child(block, "Wall1").gameObject, World.Child(block, "Wall2").gameObject };
        // Both walls sit in the first block, at z 20 and z 60. Each is 10 wide, so it spans the
        // car's lane. At a speed of 50, the first 24 steps reach only the near wall and the next
        // 24 reach the far one.
        walls[0].transform.localPosition = new Vector3(0, 1, 20);
        walls[1].transform.localPosition = new Vector3(0, 1, 60);
        walls[0].AddComponent<BoxCollider>().size = walls[1].AddComponent<BoxCollider>().size = new Vector3(10, 2, 1);
        List<Transform> hits = new List<Transform>();
        car.ImpactOtherEvent += t => hits.Add(t);
        car.Play();
        car.CurStatus.Speed = 50;

        car.ToggleInvincible(true);
        World.Drive(24);

        Assert.True(car.TfCar.GetComponent<Animator>().GetBool("invincible"));
        Assert.False(car.ThisCollider.enabled);
        Assert.Empty(hits);

        car.ToggleInvincible(false);
        World.Drive(24);

        Assert.False(car.TfCar.GetComponent<Animator>().GetBool("invincible"));
        Assert.True(car.ThisCollider.enabled);
        // Only Wall2 is reported. Wall1 was passed while the collider was off.
        Assert.Same(walls[1].transform, Assert.Single(hits));
    }

    // Light effects fill the slots, stored light flags reach the Animators, brake light and skid marks follow braking above minimum speed
    // (each mark under the wheel where it is then), smoke follows drift.
    [Fact]
    public void EffectsLoadIntoTheSlotsAndFollowBrakingAndDrift()
    {
        World.Reset();
        GameObject model = World.CarModel("Racer");
        // A second slot under the left turn light checks that the turn effect is loaded into every
        // slot of a list, not only the one named "slot".
        World.Child(model.transform.Find("body/light/light_turn_l/list"), "slot2");
        foreach (string name in new[] { "FX_Brake", "FX_Turn", "FX_Smoke" })
        {
            // Each effect is registered as an empty GameObject under Effect/<name>, and the car
            // loads it by the name held in setting.Effect.
            Resources.Register("Effect/" + name, new GameObject(name));
        }
        GameObject skidmarks = new GameObject("FxTyreSkidmark");
        skidmarks.AddComponent<FxTyreSkidmark>();
        Resources.Register("Effect/FxTyreSkidmark", skidmarks);
        CarSetting setting = new CarSetting { IsPlayer = true };
        setting.Effect.FxBrakeLightAssetName = "FX_Brake";
        setting.Effect.FxTurnLightAssetName = "FX_Turn";
        setting.Effect.FxTyreSkidmarkAssetName = "FxTyreSkidmark";
        setting.Effect.FxTyreSmokeAssetName = "FX_Smoke";
        Car car = Create(setting, model);

        // Only the left turn light is switched on, so the right one must report false.
        car.EffectMgr.ToggleTurnLight(true, true);
        World.Drive(20);

        Assert.NotNull(car.TfBody.Find("light/light_brake/list/slot/FX_Brake"));
        Assert.NotNull(car.TfBody.Find("light/light_turn_l/list/slot/FX_Turn"));
        Assert.NotNull(car.TfBody.Find("light/light_turn_l/list/slot2/FX_Turn"));
        Assert.NotNull(car.TfBody.Find("light/light_turn_r/list/slot/FX_Turn"));
        Assert.True(Light(car, "light_turn_l").GetBool("Show"));
        Assert.False(Light(car, "light_turn_r").GetBool("Show"));
        for (int i = 0; i < 4; i++)
        {
            Assert.NotNull(car.D_Wheels[i].Find("FX_Smoke"));
        }
        FxTyreSkidmark marks = GameObject.Find("FxTyreSkidmark").GetComponent<FxTyreSkidmark>();
        Assert.Equal(0, marks.MarkCount);

        // Braking at a speed of 20 for 4 steps, then one more step after the car is moved 10
        // forward, lays 5 marks, one per step.
        car.CurStatus.Speed = 20;
        car.CurInput.Back = 1;
        World.Drive(4);
        car.ThisTransform.position += new Vector3(0, 0, 10);
        World.Drive(1);
        Assert.True(Light(car, "light_brake").GetBool("Show"));
        Assert.Equal(5, marks.MarkCount);
        // The fifth mark lies under wheel 0 at its new position, 0.3 below its centre, which is
        // half the 0.6 WheelDiameter read in the first test. The 10 z gap to the first mark is the
        // distance the car was moved.
        Assert.Equal(car.D_Wheels[0].position - car.D_Wheels[0].up * 0.3f, MarkPosition(marks, 4));
        Assert.Equal(10f, MarkPosition(marks, 4).z - MarkPosition(marks, 0).z, 3);
        // At speed 0, with the brake still held, no marks are added, because braking lays marks
        // only above the minimum speed.
        car.CurStatus.Speed = 0;
        World.Drive(5);
        Assert.Equal(5, marks.MarkCount);
        car.CurStatus.Speed = 20;
        car.CurInput.Back = 0;
        World.Drive(5);
        Assert.False(Light(car, "light_brake").GetBool("Show"));
        Assert.Equal(5, marks.MarkCount);

        // Wheel index 2 is the d_wheel_lr pivot, so only that pivot's smoke Effect plays and the
        // front-left one stays off.
        car.EffectMgr.ToggleWheelDrift(2, true);
        World.Drive(1);
        Assert.True(car.TfChassis.Find("wheel/d_wheel_lr").GetComponent<Effect>().IsPlaying);
        Assert.False(car.TfChassis.Find("wheel/d_wheel_lf").GetComponent<Effect>().IsPlaying);
        car.EffectMgr.ToggleWheelDrift(2, false);
        World.Drive(1);
        Assert.False(car.TfChassis.Find("wheel/d_wheel_lr").GetComponent<Effect>().IsPlaying);
    }

    // Engine plays from Play to Pause following the RPM, skid fades in while braking above minimum speed, crash plays, mute and volume reach all.
    [Fact]
    public void AudioSourcesFollowEngineBrakingAndCrash()
    {
        World.Reset();
        CarSetting setting = new CarSetting { IsPlayer = true };
        setting.Audio.Engine = "engine";
        setting.Audio.Skid = "skid";
        setting.Audio.Crash = "crash";
        Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
        foreach (string name in new[] { "engine", "skid", "crash" })
        {
            clips[name] = new AudioClip();
            Resources.Register("Audio/" + name, clips[name]);
        }
        Car car = Create(setting);
        // Ten steps let the car load its clips before the sources are looked up by clip.
        World.Drive(10);
        AudioSource[] sources = car.TfCar.GetComponentsInChildren<AudioSource>();
        AudioSource engine = System.Array.Find(sources, s => s.clip == clips["engine"]);
        AudioSource skid = System.Array.Find(sources, s => s.clip == clips["skid"]);
        AudioSource crash = System.Array.Find(sources, s => s.clip == clips["crash"]);
        Assert.Equal(3, sources.Length);
        Assert.False(engine.isPlaying);

        car.Play();
        World.Drive(2);
        Assert.True(engine.isPlaying && engine.loop);
        // After Play, the engine source loops at a pitch of 0.5. At a speed of 50 it rises to 1.5,
        // with a volume of 0.9.
        Assert.Equal(0.5f, engine.pitch, 2);
        car.CurStatus.Speed = 50;
        World.Drive(40);
        Assert.Equal(1.5f, engine.pitch, 2);
        Assert.Equal(0.9f, engine.volume, 2);

        car.Pause();
        Assert.False(engine.isPlaying);

        // The car is paused, but the skid still fades in while braking at 50 and fades out below
        // 0.02 once the brake is released.
        car.CurInput.Back = 1;
        World.Drive(30);
        Assert.True(skid.isPlaying && skid.volume > 0.1f);
        car.CurInput.Back = 0;
        World.Drive(30);
        Assert.True(skid.volume < 0.02f);

        car.AudioMgr.PlayAudioCrash();
        Assert.True(crash.isPlaying && !crash.loop);
        // The crash plays once, not looped, at a volume of 0.6.
        Assert.Equal(0.6f, crash.volume, 3);

        car.AudioMgr.ToggleAllMute(true);
        car.AudioMgr.SetAllVolume(0.5f);
        car.Continue();
        World.Drive(2);
        Assert.True(engine.mute && skid.mute && crash.mute);
        Assert.Equal(0.5f, crash.volume, 3);
        // With an overall volume of 0.5, the crash plays at 0.5, while the engine plays at 0.45,
        // that is 0.5 × 0.9: the engine keeps its speed-driven share, scaled by the overall
        // volume.
        Assert.Equal(0.45f, engine.volume, 2);
    }

    // A mute set while the clips still load reaches the skid and crash sources; a car with no engine sound
    // still gets its skid and crash sources as such.
    [Fact]
    public void MuteBeforeLoadingAndNoEngineSoundLeaveSkidAndCrashWorking()
    {
        World.Reset();
        CarSetting setting = new CarSetting { IsPlayer = true };
        setting.Audio.Skid = "skid";
        setting.Audio.Crash = "crash";
        AudioClip skidClip = new AudioClip();
        AudioClip crashClip = new AudioClip();
        Resources.Register("Audio/skid", skidClip);
        Resources.Register("Audio/crash", crashClip);
        Car car = Create(setting);
        // Mute is set before the 10 steps of loading, so the skid and crash sources are created
        // after it and must still pick it up.
        car.AudioMgr.ToggleAllMute(true);
        World.Drive(10);
        AudioSource[] sources = car.TfCar.GetComponentsInChildren<AudioSource>();
        // No engine clip is set, so only the skid and crash sources are looked up.
        AudioSource skid = System.Array.Find(sources, s => s.clip == skidClip);
        AudioSource crash = System.Array.Find(sources, s => s.clip == crashClip);

        // Braking at 20 for 30 steps must still start the skid sound and fade it in while the
        // source is muted.
        car.CurStatus.Speed = 20;
        car.CurInput.Back = 1;
        World.Drive(30);
        car.AudioMgr.PlayAudioCrash();

        Assert.True(skid.mute && crash.mute);
        Assert.True(skid.isPlaying && skid.volume > 0.1f);
        Assert.True(crash.isPlaying);
    }
}
