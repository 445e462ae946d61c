using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The menu tutorial: ui elements (a screen and the comma-separated tutorial progresses it shows
/// for) holding their step elements, in file order. The campaign table is parsed first.
/// </summary>
public class TutorialInfoMgr : InfoMgrBase<TutorialInfoMgr>
{
	/// <summary>
	/// The last LoadLevel step parsed.
	/// </summary>
	public static MRUITutorial.LoadLevelStep _levelStep;

	public List<TutorialStepInfo> Infos = new List<TutorialStepInfo>();

	MRUIType _ui;

	MRTutorialProgress[] _progresses;

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		if (reader.Name == "ui")
		{
			_ui = (MRUIType)Enum.Parse(typeof(MRUIType), reader["type"]);
			_progresses = Array.ConvertAll(XmlRow.Split(reader["progress"]), p => (MRTutorialProgress)Enum.Parse(typeof(MRTutorialProgress), p));
		}
		else if (reader.Name == "step")
		{
			TutorialStepInfo info = new TutorialStepInfo(_ui, _progresses);
			info.parseXML(reader);
			Infos.Add(info);
		}
	}
}
