// Stand-in for the resource-update files of the app center: the data/ and text/ files of a folder
// (named without their folder),
// each LZMA-packed as Britero.Core.Utils.DecompressLZMA reads them (5 property bytes, the
// unpacked length as 8 little-endian bytes, raw LZMA), and the rc list that names them, summed as
// ResourceUpdateManager checks it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using SharpCompress.Compressors.LZMA;

namespace Server
{
    public class ResourceUpdateSet
    {
        /// <summary>ResourceUpdateManager.rcMd5Secret: the rc list's md5 is of its bytes and then these.</summary>
        const string RcMd5Secret = "RC_SECRET_PLACEHOLDER";
        const string RcFileName = "___rc.json";

        readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();

        /// <summary>The rc list's address.</summary>
        public string RcUrl { get; private set; }

        public string RcMd5 { get; private set; }

        /// <summary>filesUrl + a file's name is its address; the rc list lies there too.</summary>
        public ResourceUpdateSet(string folder, string filesUrl)
        {
            var content = new JsonArray();
            foreach (string sub in new[] { "data", "text" })
            {
                string dir = Path.Combine(folder, sub);
                if (!Directory.Exists(dir)) continue;
                string[] paths = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(paths, StringComparer.Ordinal);
                foreach (string path in paths)
                {
                    // Saved flat in the phone's persistent data folder, where AssetBundleLoad finds
                    // an asset by its name.
                    string name = Path.GetFileName(path);
                    byte[] packed = Pack(File.ReadAllBytes(path));
                    m_files[name] = packed;
                    content.Add(new JsonObject { ["file"] = name, ["md5"] = Md5(packed), ["size"] = packed.Length });
                }
            }
            byte[] rc = Encoding.UTF8.GetBytes(new JsonObject { ["uh"] = filesUrl, ["content"] = content }.ToJsonString());
            m_files[RcFileName] = rc;
            RcUrl = filesUrl + RcFileName;
            byte[] secret = Encoding.UTF8.GetBytes(RcMd5Secret);
            byte[] summed = new byte[rc.Length + secret.Length];
            rc.CopyTo(summed, 0);
            secret.CopyTo(summed, rc.Length);
            RcMd5 = Md5(summed);
        }

        /// <summary>A file by its name in the rc list (or the rc list itself); null if none.</summary>
        public byte[] Get(string name)
        {
            return m_files.TryGetValue(name, out byte[] data) ? data : null;
        }

        static byte[] Pack(byte[] data)
        {
            var raw = new MemoryStream();
            byte[] properties;
            using (var lzma = new LzmaStream(new LzmaEncoderProperties(false), false, raw))
            {
                properties = lzma.Properties;
                lzma.Write(data, 0, data.Length);
            }
            var packed = new MemoryStream();
            packed.Write(properties, 0, properties.Length);
            packed.Write(BitConverter.GetBytes((long)data.Length), 0, 8);
            byte[] body = raw.ToArray();
            packed.Write(body, 0, body.Length);
            return packed.ToArray();
        }

        static string Md5(byte[] data)
        {
            return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
        }
    }
}
