/*
 * Reads and writes save data on disk. Load and the JsonData overload of Save put the path under
 * Application.persistentDataPath, so data saved that way is what Load reads back. The string and
 * byte overloads and Delete use the path exactly as given.
 */
using UnityEngine;
using System.IO;
using LitJson;

namespace Britero.Core
{
    public class SaveFile
    {
        public static JsonData Load(string path)
        {
            // The path is joined with "/", so "save.json" maps to persistentDataPath/save.json. A
            // missing file and an empty file both give null, so a caller cannot tell them apart.
            string dataPath = Application.persistentDataPath + "/" + path;
            if (!File.Exists(dataPath))
            {
                return null;
            }

            StreamReader reader = File.OpenText(dataPath);
            string str = reader.ReadToEnd();
            reader.Close();
            if (str.Length == 0)
            {
                return null;
            }

            JsonData data = JsonMapper.ToObject(str);
            return data;
        }

        public static void Save(string path, JsonData data)
        {
            string dataPath = Application.persistentDataPath + "/" + path;
            // CreateText truncates an existing file, so each save replaces the whole content.
            StreamWriter writer = File.CreateText(dataPath);
            writer.Write(data.ToJson());
            writer.Flush();
            writer.Close();
        }

        public static void Save(string path, string data)
        {
            // Unlike the JsonData overload, this path is not joined to persistentDataPath.
            StreamWriter writer = File.CreateText(path);
            writer.Write(data);
            writer.Flush();
            writer.Close();
        }

        public static void Save(string path, byte[] data)
        {
            FileStream fs = File.Create(path);
            fs.Write(data, 0, data.Length);
            fs.Flush();
            fs.Close();
        }

        public static void Delete(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
