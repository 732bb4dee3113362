using System.IO;
using UnityEngine;

namespace Britero.Core
{
    public partial class Utils
    {
        /// <summary>
        /// An asset by its path in the bundle. A text that the resource update saved in the
        /// persistent data folder (under the asset's name, any extension) wins over the one
        /// shipped in Resources; every other asset comes from Resources.
        /// </summary>
        public static T AssetBundleLoad<T>(string name) where T : Object
        {
            if (typeof(T) == typeof(TextAsset))
            {
                string[] files = Directory.GetFiles(Application.persistentDataPath, Path.GetFileName(name) + ".*");
                if (files.Length > 0)
                {
                    return new TextAsset(File.ReadAllText(files[0])) as T;
                }
            }
            return Resources.Load<T>(name);
        }
    }
}
