using System;
using System.Collections.Generic;
using System.Text;
using NLua;
using SimpleFramework;

/// <summary>
/// Runs the game's Lua on NLua and registers the libraries that have wraps.
/// </summary>
public class LuaScriptMgr
{
	private static List<KeraLua.LuaFunction> functions = new List<KeraLua.LuaFunction>();
	private static Lua current;
	// Wraps a registered function, which answers true and its results, or false and the message of
	// luaL_error; the error is raised here, in Lua.
	private const string RaiseErrors = "local func = ... local function check(ok, ...) if not ok then error(..., 0) end return ... end "
		+ "return function(...) return check(func(...)) end";
	private Lua lua;

	public void Start()
	{
		lua = new Lua();
		lua.State.Encoding = Encoding.UTF8;
		current = lua;
		AESHelperWrap.Register(lua.State.Handle);
	}

	public object[] DoFile(string name)
	{
		return lua.DoFile(Util.DataPath + "lua/" + name + ".lua");
	}

	/// <summary>
	/// Calls a Lua function by its dotted name; null when there is no state or no such function.
	/// </summary>
	public object[] CallFunction(string name, params object[] args)
	{
		if (lua == null)
		{
			return null;
		}
		string[] path = name.Split('.');
		object value = lua[path[0]];
		for (int i = 1; i < path.Length; i++)
		{
			value = value is LuaTable ? ((LuaTable)value)[path[i]] : null;
		}
		LuaFunction func = value as LuaFunction;
		return func == null ? null : func.Call(args);
	}

	public void Update()
	{
		CallFunction("Update");
	}

	public void LateUpdate()
	{
		CallFunction("LateUpdate");
	}

	public void FixedUpdate()
	{
		CallFunction("FixedUpdate");
	}

	public void Destroy()
	{
		if (lua != null)
		{
			lua.Dispose();
			lua = null;
			functions.Clear();
		}
	}

	public static void RegisterLib(IntPtr L, string libName, LuaMethod[] regs)
	{
		KeraLua.Lua state = KeraLua.Lua.FromIntPtr(L);
		state.NewTable();
		foreach (LuaMethod reg in regs)
		{
			LuaInterface.LuaCSFunction csFunc = reg.func;
			KeraLua.LuaFunction func = l =>
			{
				KeraLua.Lua callState = State(l);
				try
				{
					int n = csFunc(l);
					callState.PushBoolean(true);
					callState.Insert(-n - 1);
					return n + 1;
				}
				catch (LuaInterface.LuaException e)
				{
					callState.PushBoolean(false);
					callState.PushString(e.Message);
					return 2;
				}
			};
			functions.Add(func);
			state.LoadString(RaiseErrors);
			state.PushCFunction(func);
			state.Call(1, 1);
			state.SetField(-2, reg.name);
		}
		state.SetGlobal(libName);
	}

	public static void CheckArgsCount(IntPtr L, int count)
	{
		int n = KeraLua.Lua.FromIntPtr(L).GetTop();
		if (n != count)
		{
			LuaInterface.LuaDLL.luaL_error(L, string.Format("no overload for method takes '{0}' arguments", n));
		}
	}

	public static string GetLuaString(IntPtr L, int stackPos)
	{
		return State(L).ToString(stackPos, false);
	}

	private static KeraLua.Lua State(IntPtr L)
	{
		KeraLua.Lua state = KeraLua.Lua.FromIntPtr(L);
		state.Encoding = Encoding.UTF8;
		return state;
	}

	public static void Push(IntPtr L, object o)
	{
		KeraLua.Lua state = State(L);
		if (o == null)
		{
			state.PushNil();
		}
		else if (o is string)
		{
			state.PushString((string)o);
		}
		else if (o is bool)
		{
			state.PushBoolean((bool)o);
		}
		else if (o.GetType().IsPrimitive)
		{
			state.PushNumber(Convert.ToDouble(o));
		}
		else
		{
			current.Push(o);
		}
	}
}
