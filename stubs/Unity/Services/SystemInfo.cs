// Stand-in for UnityEngine (Unity engine): SystemInfo; the device id is a GUID kept in a file under persistentDataPath.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed partial class SystemInfo
    {
        static readonly object _lock = new object();
        static string _idPath, _id;

        public static string deviceUniqueIdentifier
        {
            get
            {
                lock (_lock)
                {
                    var path = Path.Combine(Application.persistentDataPath, "device-unique-identifier.txt");
                    if (path == _idPath) return _id;
                    var id = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
                    if (id == "") File.WriteAllText(path, id = Guid.NewGuid().ToString("N"));
                    _idPath = path;
                    return _id = id;
                }
            }
        }

        /// <summary>
        /// A fixed value here, where Unity reports the device's own model.
        /// </summary>
        public static string deviceModel => "PC";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
    }
}
