/*
 * Lua C function signature: takes the state pointer and returns the number of results pushed.
 */
namespace XLua.LuaDLL
{
    using System;

    public delegate int lua_CSFunction(IntPtr L);
}
