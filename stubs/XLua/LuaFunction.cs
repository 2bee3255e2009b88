// Stand-in for xLua (XLua namespace): a Lua function held through NLua, callable from C# or as a delegate.
using System;
using System.Linq;
using System.Linq.Expressions;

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
            return _env.FromLua(Function.Call((args ?? new object[0]).Select(a => LuaEnv.ToLua(a)).ToArray()));
        }

        // A delegate of the given type whose Invoke calls this function and converts its first result.
        internal Delegate ToDelegate(Type type)
        {
            System.Reflection.MethodInfo invoke = type.GetMethod("Invoke");
            ParameterExpression[] parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression args = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
            Expression body = Expression.Call(Expression.Constant(this), typeof(LuaFunction).GetMethod(nameof(Call)), args);
            if (invoke.ReturnType != typeof(void))
            {
                body = Expression.Convert(Expression.Call(Expression.Constant(this), typeof(LuaFunction).GetMethod(nameof(First),
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance), body, Expression.Constant(invoke.ReturnType)), invoke.ReturnType);
            }
            return Expression.Lambda(type, body, parameters).Compile();
        }

        private object First(object[] results, Type type)
        {
            object value = _env.Translate(results.Length > 0 ? LuaEnv.ToLua(results[0]) : null, type);
            return value == null && type.IsValueType ? Activator.CreateInstance(type) : value;
        }
    }
}
