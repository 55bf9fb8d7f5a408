using UnityEngine;

namespace SimpleFramework
{
    public static class AppConst
    {
        public const string CaptureFileName = "ScreenCapture.png";
    }

    public static class Util
    {
        public static string DataPath
        {
            get { return Application.persistentDataPath + "/data/"; }
        }

        public static string AppContentPath()
        {
            return Application.streamingAssetsPath + "/";
        }

        public static GameObject LoadPrefab(string name)
        {
            return Resources.Load("Prefab/" + name) as GameObject;
        }
    }
}
