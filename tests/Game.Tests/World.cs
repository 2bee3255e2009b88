using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.ImageEffects;
using Xunit;

// The engine and the game keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the small scenes the jobs read (scenes and car models are not in the repository) and
/// runs the host's frames.
/// </summary>
public static class World
{
    public const float FrameTime = 1f / 30f;

    /// <summary>
    /// An empty scene, a new App, no saved archives and none of the virtual axes the tests use.
    /// </summary>
    public static void Reset()
    {
        PlayerLoop.Clear();
        Game.App = new App();
        if (Directory.Exists(Application.persistentDataPath))
        {
            Directory.Delete(Application.persistentDataPath, true);
        }
        foreach (string axis in new[] { "Horizontal", "Vertical", "Mouse X", "Mouse Y", "Mouse ScrollWheel" })
        {
            if (CrossPlatformInputManager.AxisExists(axis))
            {
                CrossPlatformInputManager.UnRegisterVirtualAxis(axis);
            }
        }
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerLoop.Frame(FrameTime);
        }
    }

    /// <summary>
    /// A click at a point in GUI coordinates (pixels from the screen's top-left), taken in one frame.
    /// </summary>
    public static void Click(float x, float y)
    {
        GUI.Click(new Vector2(x, y));
        Frames(1);
    }

    public static Transform Child(Transform parent, string name)
    {
        Transform child = new GameObject(name).transform;
        child.parent = parent;
        return child;
    }

    /// <summary>
    /// The first scene's root object as the host builds it, with a music source for AudioList.
    /// </summary>
    public static GameObject Startup(bool executeLua)
    {
        GameObject startup = new GameObject("Startup");
        Child(startup.transform, "DP_Player");
        Child(Child(Child(startup.transform, "DP_Area"), "Root"), "DP_NPC");
        Transform guiRoot = Child(startup.transform, "GUIRoot");
        Child(guiRoot, "UICamera").gameObject.AddComponent<Camera>();
        Child(Child(guiRoot, "Canvas"), "Panels");
        Child(startup.transform, "Music").gameObject.AddComponent<AudioSource>();
        startup.AddComponent<Startup>().ExecuteLua = executeLua;
        startup.AddComponent<AudioList>();
        startup.AddComponent<Base.Stats>();
        return startup;
    }

    /// <summary>
    /// The garage scene's root with the paths MenuState looks up.
    /// </summary>
    public static GameObject Garage()
    {
        GameObject garage = new GameObject("Garage");
        garage.AddComponent<SceneSetting>();
        Child(Child(Child(Child(Child(garage.transform, "Pivot"), "RotX"), "RotY"), "Scene"), "DP_Car");
        GameObject camera = Child(garage.transform, "MenuCamera").gameObject;
        camera.AddComponent<DepthOfField>();
        camera.AddComponent<ColorCorrectionCurves>();
        camera.AddComponent<ScreenSpaceAmbientOcclusion>();
        camera.AddComponent<Antialiasing>();
        camera.AddComponent<BloomOptimized>();
        return garage;
    }

    /// <summary>
    /// A car model as Car.Assemble reads it, registered as the asset "Car/" + name.
    /// </summary>
    public static GameObject CarModel(string name)
    {
        GameObject model = new GameObject(name);
        BoxCollider col = Child(model.transform, "col").gameObject.AddComponent<BoxCollider>();
        col.center = new Vector3(0, 0.7f, 0);
        col.size = new Vector3(2, 1.4f, 4.5f);
        Transform body = Child(model.transform, "body");
        MeshRenderer paint = Child(Child(body, "exterior"), "paint").gameObject.AddComponent<MeshRenderer>();
        paint.sharedMaterials = new Material[] { new Material(Shader.Find("Standard")) };
        Transform light = Child(body, "light");
        foreach (string lightName in new[] { "light_brake", "light_turn_l", "light_turn_r" })
        {
            Transform lightRoot = Child(light, lightName);
            lightRoot.gameObject.AddComponent<Animator>();
            Child(Child(lightRoot, "list"), "slot");
        }
        Child(model.transform, "center_of_mass");
        Transform wheel = Child(Child(model.transform, "chassis"), "wheel");
        foreach (string wheelName in new[] { "d_wheel_lf", "d_wheel_rf", "d_wheel_lr", "d_wheel_rr" })
        {
            Child(wheel, wheelName);
        }
        Child(wheel, "wheel_lf").gameObject.AddComponent<MeshRenderer>().bounds = new Bounds(Vector3.zero, new Vector3(0.3f, 0.6f, 0.6f));
        Resources.Register("Car/" + name, model);
        return model;
    }

    /// <summary>
    /// A scenery block: an InfiniteRoadway whose four forward lanes run straight along its z axis
    /// (lane 0 is the centre line), points every spacing metres, and an EndPoint at the far end.
    /// </summary>
    public static Transform Block(Transform scene, string name, int points, float spacing)
    {
        Transform block = Child(scene, name);
        Transform road = Child(block, "Roadway");
        road.gameObject.AddComponent<InfiniteRoadway>();
        for (int l = 0; l < 4; l++)
        {
            Transform lane = Child(road, "Forward_Lane_" + l);
            lane.gameObject.AddComponent<Lane>();
            for (int p = 0; p < points; p++)
            {
                Transform point = Child(lane, "P" + p);
                point.localPosition = new Vector3(-l * InfiniteRoadway.LaneWidth, 0, p * spacing);
                point.gameObject.AddComponent<Point>();
            }
        }
        Child(block, "EndPoint").localPosition = new Vector3(0, 0, (points - 1) * spacing);
        return block;
    }

    /// <summary>
    /// What the game logs (Debug and Lua print write to the console) while the action runs.
    /// </summary>
    public static string Log(System.Action action)
    {
        TextWriter console = System.Console.Out;
        StringWriter log = new StringWriter();
        System.Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            System.Console.SetOut(console);
        }
        return log.ToString();
    }

    /// <summary>
    /// An endless road as AreaManager.Init builds it from a scene already present: the scene root
    /// "Area_1" holds count blocks ("Block_0"...) of the given length, the config names them in order,
    /// the pass point assets are registered, and the car holders are set as App.Init sets them
    /// (DP_NPC under the area root). Returns what Init called back with.
    /// </summary>
    public static CreateAreaResult Road(int count, float length, PassModeTemplate mode, params PassCfgInfo[] passes)
    {
        AreaManager.Instance.DestoryAll();
        Transform startup = new GameObject("Startup").transform;
        Game.App.DP_Player = Child(startup, "DP_Player");
        Transform root = Child(Child(startup, "DP_Area"), "Root");
        Game.App.DP_NPC = Child(root, "DP_NPC");
        Transform scene = new GameObject("Area_1").transform;
        scene.gameObject.AddComponent<SceneSetting>();
        List<string> cfg = new List<string>();
        for (int i = 0; i < count; i++)
        {
            Block(scene, "Block_" + i, 5, length / 4);
            cfg.Add("Area_1/Block_" + i);
        }
        foreach (string name in new[] { "Null", "Check", "Terminal" })
        {
            GameObject point = new GameObject("FX_PassPoint_" + name);
            point.AddComponent<BoxCollider>().size = new Vector3(16, 5, 1);
            Resources.Register("Effect/FX_PassPoint_" + name, point);
        }
        CreateAreaResult done = null;
        AreaManager.Instance.Init(root, cfg, mode, new List<PassCfgInfo>(passes), 0, result => done = result, null);
        for (int i = 0; i < 30 && done == null; i++)
        {
            Drive(1);
        }
        return done;
    }

    /// <summary>
    /// Frames of a started game: the player loop, Core.Update, then the cars and the area
    /// (Game.OnIdle without the panels).
    /// </summary>
    public static void Drive(int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerLoop.Frame(FrameTime);
            Base.Core.Update();
            CarManager.Instance.OnIdle();
            AreaManager.Instance.OnIdle();
        }
    }

    /// <summary>
    /// A game started on the C# path with the garage scene present, three frames on: the menu state has been entered.
    /// Returns the garage.
    /// </summary>
    public static GameObject StartMenu()
    {
        Startup(false);
        GameObject garage = Garage();
        Frames(3);
        return garage;
    }
}
