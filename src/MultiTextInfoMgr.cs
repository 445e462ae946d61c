using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// UI objects made for one language (e.g. text drawn in a picture): each row names an object
/// and its language, and the object is shown only when that is the game's language.
/// </summary>
public class MultiTextInfoMgr : InfoMgrBase<MultiTextInfoMgr>
{
	List<KeyValuePair<string, LanguageENUM>> _texts = new List<KeyValuePair<string, LanguageENUM>>();

	public override void Rest() { _texts.Clear(); }

	protected override void ParseRow(XmlReader r) { _texts.Add(new KeyValuePair<string, LanguageENUM>(r["name"], XmlRow.Enum(r, "language", LanguageENUM.CHINESE))); }

	public void ChangeTextLangugae(GameObject root)
	{
		foreach (KeyValuePair<string, LanguageENUM> text in _texts)
		{
			GameObject obj = MRHelper.FindInChildren(root, text.Key, true);
			if (obj != null)
			{
				obj.SetActive(text.Value == Global.language);
			}
		}
	}
}
