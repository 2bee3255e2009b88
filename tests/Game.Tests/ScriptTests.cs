using System;
using UnityEngine;
using Xunit;

public class ScriptTests
{
    // The Test component, run in a game started on the Lua path, reads, writes and calls TestInteract.lua.
    [Fact]
    public void TestComponentTalksToTestInteractInAStartedLuaGame()
    {
        World.Reset();
        World.Startup(true);
        World.Frames(3);
        new GameObject("Test").AddComponent<Test>();
        string log = World.Log(() => World.Frames(1));

        Assert.Contains("GlobalFun\tC#", log);
        Assert.Contains("1024", log);
        Assert.Contains("TestInteract.Function1 called by C#", log);
        Assert.Contains("TestInteract.Property1 = 8888", log);
        Assert.Contains("TestInteract.Property2 = HeiHei", log);
        Assert.Contains("TestInteract.Property3 = false", log);
    }

    // XluaScriptImpl does nothing before Init; then a missing table reads as null and its call does nothing,
    // GetFunction gives a global and CallFunction hands its args on.
    [Fact]
    public void XluaScriptImplRunsTestInteract()
    {
        XluaScriptImpl lua = new XluaScriptImpl();
        lua.DoFile("Test/TestInteract.lua");
        Assert.Null(lua.GetProperty("TestInteract", "Property1"));
        lua.Init(null);

        lua.DoFile("Test/TestInteract.lua");
        Assert.Null(lua.GetProperty("Missing", "Property1"));
        string log = World.Log(() =>
        {
            lua.CallTableFunction("Missing", "PrintProperty", "Property2");
            lua.GetFunction<Action>("GlobalFun")();
            lua.CallFunction("GlobalFun", "first", "second");
        });
        Assert.Contains("GlobalFun\n", log);
        Assert.Contains("GlobalFun\tfirst\tsecond", log);
        Assert.DoesNotContain("Property2", log);
    }

    // ScriptUtil treats a destroyed Unity object as null.
    [Fact]
    public void ScriptUtilSeesDestroyedObjectsAsNull()
    {
        World.Reset();
        GameObject go = new GameObject("Gone");
        Assert.False(ScriptUtil.IsNull(go));
        UnityEngine.Object.Destroy(go);
        Assert.True(ScriptUtil.IsNull(go));
        Assert.True(ScriptUtil.IsNull(null));
    }
}
