// Stand-in for the Unity engine's Resources and TextAsset: reads files from the output folder's Resources/.
using System;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string content;

        public TextAsset(string text)
        {
            content = text ?? "";
        }

        public string text
        {
            get { return content; }
        }
    }

    public static class Resources
    {
        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        /// <summary>TextAsset: the first file named path.*; a ScriptableObject: path.json read by JsonUtility. Null when none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// Each call builds a new object from the file; Unity gives back the same loaded asset when
        /// a path is loaded again.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            string full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string json = full + ".json";
                if (!File.Exists(json))
                {
                    return null;
                }
                ScriptableObject so = ScriptableObject.CreateSilently(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(json), so);
                so.name = stem;
                so.Enable();
                return so;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string[] files = Directory.GetFiles(dir, stem + ".*");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    if (Path.GetFileNameWithoutExtension(file) == stem)
                    {
                        return new TextAsset(File.ReadAllText(file)) { name = stem };
                    }
                }
            }
            return null;
        }
    }
}
