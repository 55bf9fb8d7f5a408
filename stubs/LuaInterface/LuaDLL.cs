// Stand-in for uLua's native layer (LuaInterface), handing on to KeraLua's Lua 5.4.
using System;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr luaState);

    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
    }

    public static class LuaDLL
    {
        // Lua's own lua_error would longjmp over the .NET frames of the callback, which .NET does not
        // allow; the exception ends the callback and LuaScriptMgr raises the error in Lua.
        public static int luaL_error(IntPtr luaState, string message)
        {
            throw new LuaException(message);
        }
    }
}
