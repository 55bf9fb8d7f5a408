using System.Collections.Generic;
using UnityEngine;

namespace SimpleFramework.Manager
{
    public static class MusicManager
    {
        private static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

        public static void Add(string name, AudioClip clip)
        {
            clips[name] = clip;
        }
    }
}
