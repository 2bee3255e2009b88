// Stand-in for xLua (XLua namespace): a Lua table held through NLua; reads and writes use plain Lua indexing.
namespace XLua
{
    public class LuaTable
    {
        private readonly LuaEnv _env;

        internal LuaTable(NLua.LuaTable table, LuaEnv env)
        {
            Table = table;
            _env = env;
        }

        internal NLua.LuaTable Table { get; private set; }

        public TValue Get<TValue>(string key)
        {
            TValue value;
            Get(key, out value);
            return value;
        }

        public void Get<TKey, TValue>(TKey key, out TValue value)
        {
            object found = _env.Translate(Table[(object)key], typeof(TValue));
            value = found == null ? default(TValue) : (TValue)found;
        }

        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            Table[(object)key] = LuaEnv.ToLua(value);
        }

        public void SetMetaTable(LuaTable metaTable)
        {
            _env.SetMetaTable(Table, metaTable.Table);
        }
    }
}
