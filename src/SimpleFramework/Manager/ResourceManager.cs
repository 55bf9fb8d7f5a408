using System;

namespace SimpleFramework.Manager
{
    public class ResourceManager
    {
        /// <summary>
        /// The resources are the files in DataPath, ready once updated; this build loads nothing more.
        /// </summary>
        public void initialize(Action func)
        {
            func();
        }
    }
}
