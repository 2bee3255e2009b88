// The host's part of the start: Unity would load the first scene, whose root object Startup
// carries the Startup, AudioList and Stats components, and then run the scripts each frame.
// Usage: dotnet run --project example [-- lua|cs [frames]]
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        bool executeLua = args.Length > 0 && args[0] == "lua";
        int frames = args.Length > 1 ? int.Parse(args[1]) : 300;

        GameObject startup = new GameObject("Startup");
        AddChild(startup.transform, "DP_Player");
        AddChild(AddChild(AddChild(startup.transform, "DP_Area"), "Root"), "DP_NPC");
        Transform guiRoot = AddChild(startup.transform, "GUIRoot");
        AddChild(guiRoot, "UICamera").gameObject.AddComponent<Camera>();
        AddChild(AddChild(guiRoot, "Canvas"), "Panels");

        startup.AddComponent<Startup>().ExecuteLua = executeLua;
        startup.AddComponent<AudioList>();
        startup.AddComponent<Base.Stats>();

        for (int i = 0; i < frames; i++)
        {
            PlayerLoop.Frame(1f / 30f);
        }
    }

    private static Transform AddChild(Transform parent, string name)
    {
        Transform child = new GameObject(name).transform;
        child.parent = parent;
        return child;
    }
}
