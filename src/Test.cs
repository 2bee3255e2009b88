/*
 * Start drives the Lua bridge by hand. It loads Test/TestInteract.lua, calls a global function,
 * writes and reads back table properties, and calls functions on that table, logging each step.
 * OnGUI hands off to TestFramework, whose buttons register data objects, add and remove mediators,
 * and notify TestData1. Each data and mediator class is keyed by an integer ID constant.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;
using Base;

public class Test : MonoBehaviour
{
    TestFramework testFramework = new TestFramework();

    private void Start()
    {
        Debug.Log("==== 编译lua文件 ====");
        // DoFile runs first, since every later call looks up GlobalFun or the TestInteract table
        // by name.
        Core.ScriptImpl.DoFile("Test/TestInteract.lua");

        Debug.Log("==== 执行lua全局函数 ====");
        Core.ScriptImpl.CallFunction("GlobalFun", "C#");

        Debug.Log("==== 读取lua table中的property ====");
        Debug.Log(Core.ScriptImpl.GetProperty("TestInteract", "Property1"));
        Debug.Log(Core.ScriptImpl.GetProperty("TestInteract", "Property2"));
        Debug.Log(Core.ScriptImpl.GetProperty("TestInteract", "Property3"));

        Debug.Log("==== 修改lua table中的property ====");
        // Each SetProperty is followed by a GetProperty on the same key, which logs the value read
        // back after writing an int, then a string, then a bool.
        Core.ScriptImpl.SetProperty("TestInteract", "Property1", 8888);
        Debug.Log(Core.ScriptImpl.GetProperty("TestInteract", "Property1"));
        Core.ScriptImpl.SetProperty("TestInteract", "Property2", "HeiHei");
        Debug.Log(Core.ScriptImpl.GetProperty("TestInteract", "Property2"));
        Core.ScriptImpl.SetProperty("TestInteract", "Property3", false);
        Debug.Log(Core.ScriptImpl.GetProperty("TestInteract", "Property3"));

        Debug.Log("==== 执行lua table中的函数 ====");
        Core.ScriptImpl.CallTableFunction("TestInteract", "Function1", "C#");
        Core.ScriptImpl.CallTableFunction("TestInteract", "PrintProperty", "Property1");
        Core.ScriptImpl.CallTableFunction("TestInteract", "PrintProperty", "Property2");
        Core.ScriptImpl.CallTableFunction("TestInteract", "PrintProperty", "Property3");
    }

    private void OnGUI()
    {
        testFramework.TestOnGUI();
    }
}

public class TestFramework
{
    public void TestOnGUI()
    {
        // Every button uses x 20 and width 140 and steps 50 down from y 100, so the five 50-high
        // buttons (y 100 to 300) stack with no gap.
        if (GUI.Button(new Rect(20f, 100f, 140f, 50f), "Register Data"))
        {
            // New instances are built on every click, so a second press passes another object with
            // the same ID.
            Framework.Model.RegisterData(new TestData1());
            Framework.Model.RegisterData(new TestData2());
        }

        if (GUI.Button(new Rect(20f, 150f, 140f, 50f), "Register TestMediator1"))
        {
            Framework.View.RegisterMediator(new TestMediator1());
        }

        if (GUI.Button(new Rect(20f, 200f, 140f, 50f), "Unregister TestMediator1"))
        {
            // Removal goes by ID, not by instance, so the mediator created by the register button
            // needs no stored reference.
            Framework.View.UnregisterMediator(TestMediator1.ID);
        }

        if (GUI.Button(new Rect(20f, 250f, 140f, 50f), "Register TestMediator2"))
        {
            Framework.View.RegisterMediator(new TestMediator2());
        }

        if (GUI.Button(new Rect(20f, 300f, 140f, 50f), "TestData2 Notify"))
        {
            // If GetData returns anything but a TestData1, the as cast gives null and
            // data.Notify() throws NullReferenceException, so Register Data has to be pressed
            // first.
            TestData1 data = Framework.Model.GetData(TestData1.ID) as TestData1;
            Debug.Log("Get TestData1  " + data);
            data.Notify();
        }
    }

}

public class TestData1 : Data
{
    public const int ID = 646606897;

    public int value = 40;


    /// <summary>
    /// The ID constant goes to the base constructor, and the same constants are used in the
    /// mediators' ObserveDataIDs lists and switch cases.
    /// </summary>
    public TestData1()
        : base(TestData1.ID)
    {

    }

    public override void OnRegister()
    {
        Debug.Log("TestData1:OnRegister");
    }

    public override void OnUnregister()
    {
        Debug.Log("TestData1:OnUnregister");
    }
}

public class TestData2 : Data
{
    public const int ID = 646606751;

    public int value = 80;

    public TestData2()
        : base(TestData2.ID)
    {

    }

    public override void OnRegister()
    {
        Debug.Log("TestData2:OnRegister");
    }

    public override void OnUnregister()
    {
        Debug.Log("TestData2:OnUnregister");
    }
}

public class TestMediator1 : Mediator
{
    public const int ID = 646606665;

    public TestMediator1()
        : base(TestMediator1.ID)
    {

    }

    public override void OnRegister()
    {
        Debug.Log("TestMediator1:OnRegister");
    }

    public override void OnUnregister()
    {
        Debug.Log("TestMediator1:OnUnregister");
    }

    /// <summary>
    /// It returns only TestData1.ID, matching the single case OnNotified handles.
    /// </summary>
    public override List<int> ObserveDataIDs()
    {
        return new List<int>() { TestData1.ID };
    }

    public override void OnNotified(int dataID)
    {
        // Any other data ID falls through the switch without logging.
        switch (dataID)
        {
            case TestData1.ID:
                {
                    Debug.Log("TestMediator1.OnNotified : TestData1");
                    break;
                }
        }
    }
}

public class TestMediator2 : Mediator
{
    public const int ID = 646607084;

    public TestMediator2()
        : base(TestMediator2.ID)
    {

    }

    public override void OnRegister()
    {
        Debug.Log("TestMediator2:OnRegister");
    }

    public override void OnUnregister()
    {
        Debug.Log("TestMediator2:OnUnregister");
    }

    /// <summary>
    /// Both data IDs are listed, and OnNotified logs a separate message for each.
    /// </summary>
    public override List<int> ObserveDataIDs()
    {
        return new List<int>() { TestData1.ID, TestData2.ID };
    }

    public override void OnNotified(int dataID)
    {
        switch (dataID)
        {
            case TestData1.ID:
                {
                    Debug.Log("TestMediator2.OnNotified : TestData1");
                    break;
                }
            case TestData2.ID:
                {
                    Debug.Log("TestMediator2.OnNotified : TestData2");
                    break;
                }
        }
    }
}
