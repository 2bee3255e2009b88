using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ScriptTests
{
    // Job 20: the Test component, run in a game started on the Lua path, reads, writes and calls TestInteract.lua.
    [Fact]
    public void TestComponentTalksToTestInteractInAStartedLuaGame()
    {
        World.Reset();
        World.Startup(true);
        World.Frames(3);
        new GameObject("Test").AddComponent<Test>();
        string log = World.Log(() => World.Frames(1));

        Assert.Contains("GlobalFun", log);
        Assert.Contains("1024", log);
        Assert.Contains("TestInteract.Function1 called by C#", log);
        Assert.Contains("TestInteract.Property1 = 8888", log);
        Assert.Contains("TestInteract.Property2 = HeiHei", log);
        Assert.Contains("TestInteract.Property3 = false", log);
    }

    // Job 20: XluaScriptImpl does nothing before Init; then DoFile, Get/SetProperty, CallTableFunction with its args,
    // CallFunction and GetFunction of a global; a missing table reads as null.
    [Fact]
    public void XluaScriptImplRunsTestInteract()
    {
        XluaScriptImpl lua = new XluaScriptImpl();
        lua.DoFile("Test/TestInteract.lua");
        Assert.Null(lua.GetProperty("TestInteract", "Property1"));
        bool ready = false;
        lua.Init(() => ready = true);
        Assert.True(ready);

        lua.DoFile("Test/TestInteract.lua");
        Assert.Equal(1024L, Convert.ToInt64(lua.GetProperty("TestInteract", "Property1")));
        Assert.Equal("Hello", lua.GetProperty("TestInteract", "Property2"));
        Assert.Null(lua.GetProperty("Missing", "Property1"));
        lua.SetProperty("TestInteract", "Property2", "HeiHei");
        Assert.Equal("HeiHei", lua.GetProperty("TestInteract", "Property2"));

        string log = World.Log(() =>
        {
            lua.CallTableFunction("TestInteract", "PrintProperty", "Property2");
            lua.CallTableFunction("Missing", "PrintProperty", "Property2");
            lua.CallFunction("GlobalFun", "C#");
            lua.GetFunction<Action>("GlobalFun")();
        });
        Assert.Equal(new[] { "TestInteract.Property2 = HeiHei", "GlobalFun", "GlobalFun" }, log.Trim().Split(Environment.NewLine));
    }

    // Job 20: ScriptUtil treats a destroyed Unity object as null and makes typed collections for Lua.
    [Fact]
    public void ScriptUtilSeesDestroyedObjectsAsNullAndMakesCollections()
    {
        World.Reset();
        GameObject go = new GameObject("Gone");
        Assert.False(ScriptUtil.IsNull(go));
        UnityEngine.Object.Destroy(go);
        Assert.True(ScriptUtil.IsNull(go));
        Assert.True(ScriptUtil.IsNull(null));

        Assert.IsType<int[]>(ScriptUtil.CreateArrayInstance(typeof(int), 3));
        Assert.Equal(3, ScriptUtil.CreateArrayInstance(typeof(int), 3).Length);
        Assert.IsType<List<string>>(ScriptUtil.CreateListInstance(typeof(string)));
        Assert.IsType<Dictionary<string, float>>(ScriptUtil.CreateDictionaryInstance(typeof(string), typeof(float)));
    }
}
