public class LuaMethod
{
	public string name;
	public LuaInterface.LuaCSFunction func;

	public LuaMethod(string name, LuaInterface.LuaCSFunction func)
	{
		this.name = name;
		this.func = func;
	}
}
