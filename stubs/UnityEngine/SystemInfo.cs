// Stand-in for Unity's UnityEngine.SystemInfo and DeviceType: the device is an Android phone; its unique identifier is made once and kept under persistentDataPath.
using System;
using System.IO;

namespace UnityEngine
{
	public enum DeviceType { Handheld = 1, Desktop = 3 }

	public static class SystemInfo
	{
		static string _id;
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (_id != null) return _id;
				string path = Path.Combine(Application.persistentDataPath, "device-id.txt");
				if (File.Exists(path)) _id = File.ReadAllText(path).Trim();
				if (string.IsNullOrEmpty(_id))
				{
					_id = Guid.NewGuid().ToString("N");
					Directory.CreateDirectory(Application.persistentDataPath);
					File.WriteAllText(path, _id);
				}
				return _id;
			}
		}
	}
}
