using System;
using System.Collections.Generic;
using SimpleFramework.Manager;

namespace SimpleFramework
{
    public class Facade
    {
        private Dictionary<string, Action<object>> commands = new Dictionary<string, Action<object>>();
        private Dictionary<string, object> managers = new Dictionary<string, object>();

        public void StartUp()
        {
            commands["StartUp"] = body =>
            {
                managers["LuaScriptMgr"] = new LuaScriptMgr();
                managers["ThreadManager"] = new ThreadManager();
                managers["ResourceManager"] = new ResourceManager();
            };
            SendMessageCommand("StartUp", null);
        }

        public void SendMessageCommand(string name, object body)
        {
            Action<object> command;
            if (commands.TryGetValue(name, out command))
            {
                command(body);
            }
        }

        public T GetManager<T>(string name) where T : class
        {
            object manager;
            managers.TryGetValue(name, out manager);
            return manager as T;
        }

        public void RemoveManager(string name)
        {
            managers.Remove(name);
        }

        public void RemoveCommand(string name)
        {
            commands.Remove(name);
        }
    }
}
