// Stand-in for Unity's Java bridge: calls on the activity reach the Android activity's stand-in (stubs/Android) by name.
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }

        public T GetStatic<T>(string fieldName)
        {
            return className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity"
                ? (T)(object)new AndroidJavaObject(new com.unity3d.player.UnityPlayerActivity()) : default(T);
        }
    }

    public class AndroidJavaObject
    {
        readonly object target;
        internal AndroidJavaObject(object target) { this.target = target; }

        public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }

        public T Call<T>(string methodName, params object[] args)
        {
            return (T)target.GetType().GetMethods().First(m => m.Name == methodName && m.GetParameters().Length == args.Length).Invoke(target, args);
        }
    }
}
