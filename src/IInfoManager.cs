using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

/// <summary>
/// A data table registered in ConfigManager: Rest empties it, parseXML fills it from the table's
/// XML text.
/// </summary>
public interface IInfoManager
{
	void Rest();

	void parseXML(string text);
}

/// <summary>
/// Base of the table managers: one instance per table, created on first use, and a reader that
/// hands every element under the root (rows, and the children a row parser did not consume) to
/// ParseRow, positioned on that element.
/// </summary>
public abstract class InfoMgrBase<T> : IInfoManager where T : InfoMgrBase<T>, new()
{
	private static T _instance;

	public static T Instance { get { return _instance ?? (_instance = new T()); } }

	public static T GetInstance() { return Instance; }

	public abstract void Rest();

	protected virtual void ParseRow(XmlReader reader) { }

	public virtual void parseXML(string text)
	{
		XmlReaderSettings settings = new XmlReaderSettings { XmlResolver = null, IgnoreComments = true };
		using (XmlReader reader = XmlReader.Create(new StringReader(text), settings))
		{
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element && reader.Depth > 0)
				{
					ParseRow(reader);
				}
			}
		}
	}

	/// <summary>
	/// One key for tables looked up by two numbers (an id and a level).
	/// </summary>
	protected static long Key(int id, int level) { return ((long)id << 32) | (uint)level; }

	/// <summary>
	/// Null instead of KeyNotFoundException for an id the table does not have.
	/// </summary>
	protected static V Find<K, V>(Dictionary<K, V> table, K key) where V : class
	{
		V value;
		return table.TryGetValue(key, out value) ? value : null;
	}
}

/// <summary>
/// Attribute readers for the new row classes; numbers are read culture-independently, and a
/// missing attribute gives the default.
/// </summary>
public static class XmlRow
{
	public static string Str(XmlReader r, string name, string def = null) { return r[name] ?? def; }

	public static int Int(XmlReader r, string name, int def = 0) { return r[name] != null ? int.Parse(r[name], CultureInfo.InvariantCulture) : def; }

	public static float Float(XmlReader r, string name, float def = 0f) { return r[name] != null ? float.Parse(r[name], CultureInfo.InvariantCulture) : def; }

	/// <summary>
	/// An enum value by name or number.
	/// </summary>
	public static E Enum<E>(XmlReader r, string name, E def) where E : struct { return r[name] != null ? (E)System.Enum.Parse(typeof(E), r[name]) : def; }

	public static bool Bool(XmlReader r, string name) { return r[name] == "1" || string.Equals(r[name], "true", StringComparison.OrdinalIgnoreCase); }

	/// <summary>
	/// A comma-separated list of numbers; an absent or empty attribute gives an empty array.
	/// </summary>
	public static int[] Ints(XmlReader r, string name) { return Array.ConvertAll(Split(r[name]), s => int.Parse(s, CultureInfo.InvariantCulture)); }

	public static float[] Floats(XmlReader r, string name) { return Array.ConvertAll(Split(r[name]), s => float.Parse(s, CultureInfo.InvariantCulture)); }

	public static string[] Split(string value) { return string.IsNullOrEmpty(value) ? new string[0] : value.Split(','); }
}
