// Stand-in for uLua's native layer (LuaInterface), handing on to KeraLua's Lua 5.4.
using System;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr luaState);

    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }

    public static class LuaDLL
    {
        public static int luaL_error(IntPtr luaState, string message)
        {
            return KeraLua.Lua.FromIntPtr(luaState).Error(message);
        }
    }
}
