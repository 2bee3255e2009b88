/*
 * Runs Lua scripts through an XLua LuaEnv behind the ScriptImpl interface. Init lets the base
 * class finish first, then creates the environment and a loader that serves require calls through
 * ReadScriptFile, and only then calls onCompleted. The other methods do nothing or return null
 * until the environment exists, except GetFunction, which uses it without a check. Globals are
 * reached either through a table whose __index points at the Lua globals or through a named global
 * table.
 */
using UnityEngine;
using Base;
using XLua;
using System;

public class XluaScriptImpl : ScriptImpl
{
    private LuaEnv _luaenv;

    public XluaScriptImpl()
    {
        
    }

    public override void Init(Action onCompleted)
    {
        base.Init(() =>
        {
            // Create LuaEnv
            _luaenv = new LuaEnv();
            // Each name passed to require is handed to ReadScriptFile, which supplies the script
            // bytes.
            _luaenv.AddLoader((ref string filename) => { return ReadScriptFile(filename); });

            if (onCompleted != null)
            {
                onCompleted();
            }
        });
    }

    public override void DoFile(string luaFileName)
    {
        if (_luaenv == null)
        {
            return;
        }

        // Escapes backslashes, single quotes and line breaks so the name stays one single-quoted
        // Lua string; for example a'b becomes a\'b. A null name becomes empty.
        string escapedName = (luaFileName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'").Replace("\n", "\\n").Replace("\r", "\\r");

        // require "test"
        _luaenv.DoString("require '" + escapedName + "'");
    }

    public override T GetFunction<T>(string functionName)
    {
        // The table is its own metatable with __index set to the globals, so Get finds any global
        // by name.
        LuaTable meta = _luaenv.NewTable();
        meta.Set("__index", _luaenv.Global);
        meta.SetMetaTable(meta);
        
        return meta.Get<T>(functionName);
    }

    public override void CallFunction(string functionName, params object[] args)
    {
        if (_luaenv == null)
        {
            return;
        }

        // create meta table
        LuaTable meta = _luaenv.NewTable();
        meta.Set("__index", _luaenv.Global);
        meta.SetMetaTable(meta);

        // put self, so scripts can use
        meta.Set("self", this);

        // call function
        var start = meta.Get<Action>("start");
        Action Main = null;
        meta.Get("Main", out Main);
        Action Update = null;
        meta.Get("Update", out Update);
        Action OnGUI = null;
        meta.Get("OnGUI", out OnGUI);
        LuaFunction func = null;
        // Only the global named functionName is called, with args; a missing name does nothing.
        meta.Get(functionName, out func);
        if (func != null)
        {
            func.Call(args);
        }
    }

    public override void CallTableFunction(string tableName, string functionName, params object[] args)
    {
        if (_luaenv == null)
        {
            return;
        }

        LuaTable table = _luaenv.Global.Get<LuaTable>(tableName);
        // A missing table or function is skipped without error.
        LuaFunction func = table == null ? null : table.Get<LuaFunction>(functionName);
        if (func != null)
        {
            func.Call(args);
        }
    }

    public override System.Object GetProperty(string tableName, string propertyName)
    {
        if (_luaenv == null)
        {
            return null;
        }

        LuaTable table = _luaenv.Global.Get<LuaTable>(tableName);
        // Returns null when the global table is missing.
        return table == null ? null : table.Get<object>(propertyName);
    }

    public override void SetProperty(string tableName, string propertyName, object value)
    {
        if (_luaenv == null)
        {
            return;
        }

        LuaTable table = _luaenv.Global.Get<LuaTable>(tableName);
        if (table != null)
        {
            table.Set(propertyName, value);
        }
    }
}
