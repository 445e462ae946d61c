using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Text;
using UnityEngine;

namespace CALVINEX
{
    /// <summary>
    /// Shared helpers: UTC seconds, JSON of lists, member names for server keys, gzip for the
    /// protocol, and the asset record files.
    /// </summary>
    public static class MRGameUtility
    {
        private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970-01-01 UTC, the time unit the server and the profile store.
        /// </summary>
        public static long GetUTCTime()
        {
            return GetUTCTime(DateTime.Now);
        }

        /// <summary>
        /// A local (or unspecified) time as seconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetUTCTime(DateTime time)
        {
            return (long)(time.ToUniversalTime() - EPOCH).TotalSeconds;
        }

        /// <summary>
        /// Local time of a GetUTCTime value, comparable with UnbiasedTime.Instance.Now().
        /// </summary>
        public static DateTime GetFromUTCTime(long time)
        {
            return EPOCH.AddSeconds(time).ToLocalTime();
        }

        /// <summary>
        /// Name of the field or property in () => this.field, used as the server key.
        /// </summary>
        public static string GetMemberName<T>(Expression<Func<T>> exp)
        {
            return ((MemberExpression)exp.Body).Member.Name;
        }

        /// <summary>
        /// A list or array as a JSON array: classes as JsonUtility writes them, numbers and strings
        /// as they are. Null gives "[]".
        /// </summary>
        public static string ToJson<T>(IEnumerable<T> list)
        {
            List<string> items = new List<string>();
            if (list != null)
            {
                foreach (T item in list)
                {
                    items.Add(typeof(T).IsPrimitive || typeof(T) == typeof(string) ? SimpleJson.SimpleJson.SerializeObject(item) : JsonUtility.ToJson(item));
                }
            }
            return "[" + string.Join(",", items.ToArray()) + "]";
        }

        /// <summary>
        /// Reads a JSON array written by ToJson.
        /// </summary>
        public static List<T> FromJson<T>(string json)
        {
            List<T> list = new List<T>();
            foreach (object item in (SimpleJson.JsonArray)SimpleJson.SimpleJson.DeserializeObject(json))
            {
                list.Add(item is SimpleJson.JsonObject ? JsonUtility.FromJson<T>(item.ToString()) : (T)Convert.ChangeType(item, typeof(T)));
            }
            return list;
        }

        public static string PlatformPersistentDataPath(string path)
        {
            return Application.persistentDataPath + "/" + path;
        }

        public static byte[] GZipCompress(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
                {
                    gz.Write(data, 0, data.Length);
                }
                return ms.ToArray();
            }
        }

        public static string GZipDecompress(byte[] data)
        {
            using (StreamReader sr = new StreamReader(new GZipStream(new MemoryStream(data), CompressionMode.Decompress), Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Parses the lines "FileName,FileVersion,SaveFolder,SavePath,dep1|dep2" that
        /// MRAssetManager.ReWriteResInfoFile writes, keyed by FileName.
        /// </summary>
        public static Dictionary<string, GameAssetInfo> ReadGameAssetInfoText(string text)
        {
            Dictionary<string, GameAssetInfo> infos = new Dictionary<string, GameAssetInfo>();
            foreach (string[] f in ReadRecords(text, 5))
            {
                GameAssetInfo info = new GameAssetInfo();
                info.FileName = f[0];
                info.FileVersion = f[1];
                info.SaveFolder = (AssetSaveFolder)int.Parse(f[2]);
                info.SavePath = f[3];
                info.Dependencies = new List<string>(f[4].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
                infos[info.FileName] = info;
            }
            return infos;
        }

        /// <summary>
        /// Parses the lines "name,version,md5,length" that MRAssetManager.ReWriteAssetInfoFile
        /// writes, keyed by name.
        /// </summary>
        public static Dictionary<string, AssetbundleInfo> ReadAssetbundleInfoText(string text)
        {
            Dictionary<string, AssetbundleInfo> infos = new Dictionary<string, AssetbundleInfo>();
            foreach (string[] f in ReadRecords(text, 4))
            {
                AssetbundleInfo info = new AssetbundleInfo();
                info.AssetbundleName = f[0];
                info.Version = f[1];
                info.Md5 = f[2];
                info.Length = f[3];
                infos[info.AssetbundleName] = info;
            }
            return infos;
        }

        /// <summary>
        /// The comma-separated fields of each line; blank lines and lines with fewer than count
        /// fields are skipped.
        /// </summary>
        private static List<string[]> ReadRecords(string text, int count)
        {
            List<string[]> records = new List<string[]>();
            foreach (string line in text.Split('\n'))
            {
                string[] fields = line.Trim().Split(',');
                if (fields.Length >= count)
                {
                    records.Add(fields);
                }
            }
            return records;
        }
    }
}
