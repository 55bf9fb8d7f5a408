/// <summary>
/// Exposes AESHelper's EncryptLuaProto and DecryptLuaProto to Lua scripts as a library named
/// "AESHelper". The library also offers GetClassType and a New entry that raises a Lua error.
/// Register must run on a Lua state before scripts call these functions. Each callback reads its
/// arguments from the Lua stack and returns how many values it pushed.
/// </summary>
public class AESHelperWrap
{
	private static System.Type classType = typeof(AESHelper);

	public static void Register(System.IntPtr L)
	{
		LuaMethod[] methods = new LuaMethod[]
		{
			new LuaMethod("EncryptLuaProto", new LuaInterface.LuaCSFunction(EncryptLuaProto)),
			new LuaMethod("DecryptLuaProto", new LuaInterface.LuaCSFunction(DecryptLuaProto)),
			new LuaMethod("New", new LuaInterface.LuaCSFunction(_CreateAESHelper)),
			new LuaMethod("GetClassType", new LuaInterface.LuaCSFunction(GetClassType)),
		};
		LuaScriptMgr.RegisterLib(L, "AESHelper", methods);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int _CreateAESHelper(System.IntPtr L)
	{
		// luaL_error raises a Lua error, so a script calling AESHelper.New fails instead of
		// receiving an instance.
		LuaInterface.LuaDLL.luaL_error(L, "AESHelper class does not have a constructor function");
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int GetClassType(System.IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int EncryptLuaProto(System.IntPtr L)
	{
		// The argument count is checked against 1 before the string at stack index 1 is read.
		// Returning 1 tells Lua that one result string was pushed.
		LuaScriptMgr.CheckArgsCount(L, 1);
		string input = LuaScriptMgr.GetLuaString(L, 1);
		string result = AESHelper.EncryptLuaProto(input);
		LuaScriptMgr.Push(L, result);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int DecryptLuaProto(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string input = LuaScriptMgr.GetLuaString(L, 1);
		string result = AESHelper.DecryptLuaProto(input);
		LuaScriptMgr.Push(L, result);
		return 1;
	}
}
