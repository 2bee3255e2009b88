/*
 * Lua garbage-collector commands; their declared order gives them the values 0 to 7.
 */
namespace XLua
{
    public enum LuaGCOptions
    {
        LUA_GCSTOP,
        LUA_GCRESTART,
        LUA_GCCOLLECT,
        LUA_GCCOUNT,
        LUA_GCCOUNTB,
        LUA_GCSTEP,
        LUA_GCSETPAUSE,
        LUA_GCSETSTEPMUL
    }
}
