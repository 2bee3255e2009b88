// Stand-in for xLua (XLua namespace): hands Lua over to NLua (real Lua 5.4).
using System;
using System.Linq;
using UnityEngine;

namespace XLua
{
    public class LuaEnv
    {
        public delegate byte[] CustomLoader(ref string filepath);

        // Builds xLua's CS table (namespaces and types resolved lazily by full name), typeof, and a print
        // that logs; returns a maker of package searchers.
        private const string Setup = @"
local findAssembly, log = ...
local loadAssembly, importType, ctype = luanet.load_assembly, luanet.import_type, luanet.ctype
local function space(prefix)
    return setmetatable({}, { __index = function(t, k)
        local name = prefix and (prefix .. '.' .. k) or k
        local asm, v = findAssembly(name), nil
        if asm then
            loadAssembly(asm)
            v = importType(name)
        else
            v = space(name)
        end
        rawset(t, k, v)
        return v
    end })
end
CS = space(nil)
typeof = function(t) return ctype(t) end
print = function(...)
    local parts = table.pack(...)
    for i = 1, parts.n do parts[i] = tostring(parts[i]) end
    log(table.concat(parts, '\t', 1, parts.n))
end
return function(search)
    return function(name)
        local chunk = search(name)
        if chunk == nil then return ""no file '"" .. name .. ""' from the custom loaders"" end
        if type(chunk) == 'string' then error(""error loading module '"" .. name .. ""':\n\t"" .. chunk, 0) end
        return chunk, name
    end
end";

        private readonly NLua.Lua _lua = new NLua.Lua();
        private readonly NLua.LuaFunction _makeSearcher;
        private readonly NLua.LuaFunction _newTable;
        private int _loaderCount;

        public LuaEnv()
        {
            _lua.State.Encoding = System.Text.Encoding.UTF8;
            Func<string, string> findAssembly = FindAssembly;
            Action<string> log = Debug.Log;
            _makeSearcher = (NLua.LuaFunction)_lua.LoadString(Setup, "xlua").Call(findAssembly, log)[0];
            _newTable = _lua.LoadString("return {}", "newtable");
            Global = new LuaTable(_lua.GetTable("_G"), this);
        }

        public LuaTable Global { get; private set; }

        public void AddLoader(CustomLoader loader)
        {
            // One searcher per loader, after package.preload and before the file searchers. Its answer: the
            // loaded chunk, null when the loader has no such file, or the load error.
            Func<string, object> search = name =>
            {
                string path = name;
                byte[] bytes = loader(ref path);
                try
                {
                    return bytes == null ? null : _lua.LoadString(bytes, "@" + path);
                }
                catch (NLua.Exceptions.LuaScriptException e)
                {
                    return e.Message;
                }
            };
            object searcher = _makeSearcher.Call(search)[0];
            _lua.GetFunction("table.insert").Call(_lua.GetTable("package.searchers"), 2 + _loaderCount++, searcher);
        }

        // xLua's signature; nobody passes env, so the chunk always runs in the global table.
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            return FromLua(_lua.LoadString(chunk, chunkName).Call());
        }

        public LuaTable NewTable()
        {
            return new LuaTable((NLua.LuaTable)_newTable.Call()[0], this);
        }

        internal void SetMetaTable(NLua.LuaTable table, NLua.LuaTable metaTable)
        {
            _lua.GetFunction("setmetatable").Call(table, metaTable);
        }

        private static string FindAssembly(string typeName)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetType(typeName) != null).Select(a => a.FullName).FirstOrDefault();
        }

        // Lua values coming out: tables and functions wrapped, numbers and other values as NLua gives them.
        internal object FromLua(object value)
        {
            if (value is NLua.LuaTable table)
            {
                return new LuaTable(table, this);
            }
            if (value is NLua.LuaFunction function)
            {
                return new LuaFunction(function, this);
            }
            return value;
        }

        internal object[] FromLua(object[] values)
        {
            return values == null ? new object[0] : values.Select(v => FromLua(v)).ToArray();
        }

        internal static object ToLua(object value)
        {
            if (value is LuaTable table)
            {
                return table.Table;
            }
            if (value is LuaFunction function)
            {
                return function.Function;
            }
            return value;
        }

        // A Lua value read as a C# type: a function read as Action calls it; other values come out as
        // FromLua gives them, or null when they are not of that type.
        internal object Translate(object value, Type type)
        {
            if (type == typeof(Action) && value is NLua.LuaFunction function)
            {
                LuaFunction action = new LuaFunction(function, this);
                return (Action)(() => action.Call());
            }
            value = FromLua(value);
            return type.IsInstanceOfType(value) ? value : null;
        }
    }
}
