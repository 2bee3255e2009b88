// Stand-in for xLua (XLua namespace): a Lua function held through NLua, callable from C# or, read as Action, as a delegate.
using System.Linq;

namespace XLua
{
    public class LuaFunction
    {
        private readonly LuaEnv _env;

        internal LuaFunction(NLua.LuaFunction function, LuaEnv env)
        {
            Function = function;
            _env = env;
        }

        internal NLua.LuaFunction Function { get; private set; }

        public object[] Call(params object[] args)
        {
            return _env.FromLua(Function.Call(args.Select(a => LuaEnv.ToLua(a)).ToArray()));
        }
    }
}
