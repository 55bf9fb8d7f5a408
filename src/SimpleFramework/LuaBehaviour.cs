using UnityEngine;
using SimpleFramework.Manager;

namespace SimpleFramework
{
    public class LuaBehaviour : MonoBehaviour
    {
        protected bool initialize = false;

        protected Facade facade { get { return Singleton<Facade>.Instance; } }
        protected LuaScriptMgr LuaManager { get { return facade.GetManager<LuaScriptMgr>("LuaScriptMgr"); } }
        protected ThreadManager ThreadManager { get { return facade.GetManager<ThreadManager>("ThreadManager"); } }
        protected ResourceManager ResManager { get { return facade.GetManager<ResourceManager>("ResourceManager"); } }
        protected NetworkManager NetManager { get { return facade.GetManager<NetworkManager>("NetworkManager"); } }

        protected void Update()
        {
            if (initialize)
            {
                CallMethod("Update");
            }
        }

        /// <summary>
        /// Calls the Lua function named after this object, such as GameManager.OnInitOK; null while
        /// Lua is not started or has no such function, and once this behaviour is destroyed.
        /// </summary>
        protected object[] CallMethod(string func, params object[] args)
        {
            if (LuaManager == null || this == null)
            {
                return null;
            }
            return LuaManager.CallFunction(gameObject.name + "." + func, args);
        }
    }
}
