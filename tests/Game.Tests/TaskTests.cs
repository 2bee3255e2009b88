/*
 * Tests for TaskManager and the load, scene and destroy tasks. Run advances the world by one frame
 * before each tasks.Update, so countdowns measure time in steps of FrameTime (1/30 s): a 1 s
 * countdown needs about 30 steps.
 */
using System.Collections.Generic;
using Base;
using UnityEngine;
using Xunit;

public class TaskTests
{
    /// <summary>
    /// In each step World.Drive runs the player loop, Core.Update and the car and area managers,
    /// and only then are the tasks updated.
    /// </summary>
    private static void Run(TaskManager tasks, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            World.Drive(1);
            tasks.Update();
        }
    }

    // The queue runs its tasks one after another, reports overall progress, runs a task added after it emptied, and clears.
    [Fact]
    public void TaskManagerRunsTasksInOrderWithProgress()
    {
        World.Reset();
        List<object> done = new List<object>();
        TaskManager tasks = new TaskManager();
        tasks.AddTask(new CountdownTask(1, r => done.Add(r.AsyncState), "a"));
        tasks.AddTask(new CallbackTask(r => done.Add(r.AsyncState), "b"));
        tasks.AddTask(new CountdownTask(0.5f, r => done.Add(r.AsyncState), "c"));
        tasks.Start();

        // 20 frames make about 0.667 s, less than the first 1 s countdown, so nothing is done. At
        // 35 frames "a" and the callback task "b" have finished, but "c" still needs about 15
        // frames of its own.
        Run(tasks, 20);
        Assert.Empty(done);
        Assert.Equal(0, tasks.GetCurTaskProgress());
        Run(tasks, 15);
        Assert.Equal(new List<object> { "a", "b" }, done);
        // Progress counts whole finished tasks: it was 0 while "a" was still counting, and it is 2
        // of 3 here, which is 0.667 to three places.
        Assert.Equal(2f / 3, tasks.GetCurTaskProgress(), 3);
        Assert.False(tasks.Request.IsDone);
        Run(tasks, 20);
        Assert.Equal(new List<object> { "a", "b", "c" }, done);
        Assert.Equal(1, tasks.GetCurTaskProgress());
        Assert.True(tasks.Request.IsDone);

        // Adding a task to a finished queue reopens its Request, and one Run completes the new
        // task without another call to Start.
        tasks.AddTask(new CallbackTask(r => done.Add(r.AsyncState), "d"));
        Assert.False(tasks.Request.IsDone);
        Run(tasks, 1);
        Assert.Equal("d", done[3]);
        Assert.True(tasks.Request.IsDone);

        // The 0.5 s countdown is still running after one frame, so ClearTasks drops it together
        // with "e". Over 30 more frames nothing runs, the Request is done and progress reads 0
        // rather than 1.
        tasks.AddTask(new CountdownTask(0.5f, null, null));
        tasks.AddTask(new CallbackTask(r => done.Add(r.AsyncState), "e"));
        Run(tasks, 1);
        tasks.ClearTasks();
        Run(tasks, 30);
        Assert.Equal(4, done.Count);
        Assert.True(tasks.Request.IsDone);
        Assert.Equal(0, tasks.GetCurTaskProgress());
    }

    // The load tasks complete with the loaded asset, their state and their own fields; GameObject assets load as resources.
    [Fact]
    public void LoadTasksCompleteWithTheLoadedObjectAndState()
    {
        // The same registered object stands behind every load here, so each callback can check the
        // asset's identity.
        World.Reset();
        GameObject fx = new GameObject("FX");
        Resources.Register("Effect/FX", fx);
        AudioClip clip = new AudioClip();
        Resources.Register("Audio/engine", clip);
        Transform root = new GameObject("Car").transform;
        List<string> done = new List<string>();
        TaskManager tasks = new TaskManager();
        // The same path is loaded as a Bundle and as a GameObject, and both return fx. The type is
        // also passed as the state, and the expected "Bundle/list" shows that r.Id holds the final
        // argument "/list".
        foreach (AssetType type in new[] { AssetType.Bundle, AssetType.GameObject })
        {
            tasks.AddTask(new LoadAssetTask("Effect/FX", AssetPriorityLevel.Normal, type, r =>
            {
                Assert.Same(fx, r.Obj);
                done.Add(r.AsyncState + r.Id);
            }, type, "/list"));
        }
        // The audio result also carries the root it was given and the asset name, which the
        // callback joins to the state "audio ".
        tasks.AddTask(new LoadAudioAssetTask(AssetPriorityLevel.Low, root, "Audio/engine", r =>
        {
            Assert.Same(clip, r.Obj);
            Assert.Same(root, r.Root);
            done.Add(r.AsyncState + r.AssetName);
        }, "audio "));
        // RootName reports the first argument, the light path, not the asset path "Effect/FX".
        tasks.AddTask(new LoadFxLightAssetTask("light/light_brake/list", "Effect/FX", r =>
        {
            Assert.Same(fx, r.Obj);
            done.Add(r.AsyncState + r.RootName);
        }, "light "));
        // PreloadCarTask has no callback, so the test checks only its own Request.
        Task preload = new PreloadCarTask("Car/Racer");
        tasks.AddTask(preload);
        tasks.Start();

        // 15 frames make 0.5 s.
        Run(tasks, 15);

        // The order of the callbacks matches the order in which the tasks were queued.
        Assert.Equal(new List<string> { "Bundle/list", "GameObject/list", "audio Audio/engine", "light light/light_brake/list" }, done);
        Assert.True(preload.Request.IsDone);
        Assert.Equal(1, preload.Request.Progress);
        Assert.True(tasks.Request.IsDone);
    }

    // CreateSceneTask uses a present scene root at once, ends a frame later for a missing one, and runs once when queued twice.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CreateSceneTaskUsesAPresentSceneAndEndsForAMissingOne(bool present)
    {
        // The theory runs once with a root named "Area_9" already present and once without one.
        World.Reset();
        if (present)
        {
            // The root name is the last segment of SceneName "Area/Area_9".
            new GameObject("Area_9");
        }
        List<string> created = new List<string>();
        TaskManager tasks = new TaskManager();
        // Each of the two tasks for the same scene subscribes its own handler, yet only one name
        // is recorded, so the scene is created once.
        foreach (int i in new[] { 1, 2 })
        {
            CreateSceneTask task = new CreateSceneTask { SceneName = "Area/Area_9" };
            task.SceneCreatedEvent += name => created.Add(name);
            tasks.AddTask(task);
        }
        tasks.Start();

        // A single Update with no frame run finishes the queue only when the root is already
        // present. Otherwise the queue ends on a later frame with the same single callback.
        tasks.Update();
        Assert.Equal(present, tasks.Request.IsDone);
        Run(tasks, 2);

        Assert.Equal("Area/Area_9", Assert.Single(created));
        Assert.True(tasks.Request.IsDone);
    }

    // DestroySceneTask destroys the scene root it was given and is done at once.
    [Fact]
    public void DestroySceneTaskDestroysTheRoot()
    {
        World.Reset();
        Transform scene = new GameObject("Area_9").transform;
        Transform block = World.Child(scene, "Block_0");
        DestroySceneTask task = new DestroySceneTask(scene);

        task.Start();

        Assert.True(task.Request.IsDone);
        // Start alone destroys the root and its child with no frame run; Unity's overloaded ==
        // makes the destroyed objects compare equal to null.
        Assert.True(scene == null && block == null);
        Assert.Null(GameObject.Find("Area_9"));
    }
}
