// Stand-in for the Unity engine's Application: the save folder and a level load that loads nothing.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>env PERSISTENT_DATA_PATH (read on every access), else ~/.local/share/blastgame; created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "blastgame");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(int index)
        {
        }
    }
}
