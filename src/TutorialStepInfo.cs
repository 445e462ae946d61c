/*
 * Builds one tutorial step from an XML element and records its UI and the progress values that
 * show it. The constructor fixes the UI and progresses. parseXML reads the type attribute by enum
 * name and switches on it to create the matching MRUITutorial step, reading that type's own
 * attributes or child elements. Dialog text comes from child string elements that hold text ids,
 * resolved through MRLanguage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class TutorialStepInfo
{
	private MRUIType _uiType;
	private MRTutorialProgress[] _showsForProgresses;
	
	private MRUITutorialState _type;
	private MRUITutorial.MRUITutorialStep _tutorialStep;
	
	public TutorialStepInfo(MRUIType uiType, MRTutorialProgress[] showsForProgresses)
	{
		_uiType = uiType;
		_showsForProgresses = showsForProgresses;
	}
	
	public void parseXML(XmlReader reader)
	{
		// Enum.Parse matches a member name. A type not handled below leaves _tutorialStep
		// unchanged, which is null on a new object.
		_type = (MRUITutorialState) System.Enum.Parse(typeof(MRUITutorialState), reader["type"]);
		
		switch (_type)
		{
		case MRUITutorialState.Dialog:
			string[] dialogTexts = parseStringArray(reader.ReadSubtree());
			_tutorialStep = new MRUITutorial.DialogStep(dialogTexts);
			break;
		case MRUITutorialState.Button:
			// The ui attribute is optional and falls back to the UI given to the constructor.
			MRUIType uiType = reader["ui"] != null ? (MRUIType)System.Enum.Parse(typeof(MRUIType), reader["ui"]) : _uiType;
			string button = reader["button"];
			// handNormalClick is required; bool.Parse accepts "true" or "false" in any letter case
			// and throws on null.
			bool handNormalClick = bool.Parse(reader["handNormalClick"]);
			_tutorialStep = new MRUITutorial.ButtonStep(uiType, button, handNormalClick);
			break;
		case MRUITutorialState.Progress:
			MRTutorialProgress nextProgress = (MRTutorialProgress) System.Enum.Parse(typeof(MRTutorialProgress), reader["nextProgress"]);
			_tutorialStep = new MRUITutorial.ProgressStep(nextProgress);
			break;
		case MRUITutorialState.ChangeUI:
			MRUIType nextUI = (MRUIType) System.Enum.Parse(typeof(MRUIType), reader["nextUI"]);
			_tutorialStep = new MRUITutorial.ChangeUIStep(nextUI);
			break;
		case MRUITutorialState.LoadLevel:
			Dictionary<int,LevelInfo> dic = CampaignInfoMgr.GetInstance().GetLevelsByChapter(int.Parse(reader["chapter"]));
			// The step is also stored in the static TutorialInfoMgr._levelStep, so the latest
			// LoadLevel step parsed replaces any earlier one. Rank is a key into the chapter's
			// level dictionary, and an absent key throws.
			TutorialInfoMgr._levelStep = new MRUITutorial.LoadLevelStep (dic[int.Parse(reader["rank"])]);
			_tutorialStep = TutorialInfoMgr._levelStep;
			break;
		case MRUITutorialState.BuyMonster:
			_tutorialStep = new MRUITutorial.BuyMonsterStep();
			break;
		case MRUITutorialState.TryMonster:
			_tutorialStep = new MRUITutorial.TryMonsterStep();
			break;
		case MRUITutorialState.ClickObject:
			_tutorialStep = new MRUITutorial.ClickObjectStep();
			break;
		case MRUITutorialState.WaitTime:
			float time = float.Parse(reader["time"]);
			_tutorialStep = new MRUITutorial.WaitTimeStep(time);
			break;
		case MRUITutorialState.Condition:
			int chapter = int.Parse(reader["chapter"]);
			int level = int.Parse(reader["level"]);
			LevelInfo levelInfo = CampaignInfoMgr.GetInstance().Chapters[chapter].GetLevelInfo(level);
			_tutorialStep = new MRUITutorial.ConditionStep(levelInfo);
			break;
		case MRUITutorialState.EnableAllButton:
			_tutorialStep = new MRUITutorial.EnableAllButton();
			break;
		}
	}
	
	private string[] parseStringArray(XmlReader reader)
	{
		List<string> returnStrings = new List<string>();
		
		// The subtree reader starts before the element, so this first Read lands on the element
		// itself.
		bool more = reader.Read();
		while (more)
		{
			if (reader.NodeType == XmlNodeType.Element)
			{
				string elementName = reader.Name;
				if (elementName == "string")
				{
					// ReadElementContentAsString already moves past the element onto the next node,
					// so the loop does not Read again after it.
					string s = reader.ReadElementContentAsString();
                    // Each string element holds a numeric text id: <string>12</string> adds the
                    // text that MRLanguage returns for 12.
                    int id = int.Parse(s);
                    s = Singleton<MRLanguage>.Instance.GetText(id);
					returnStrings.Add(s);
					continue;
				}
			}
			more = reader.Read();
		}
		
		return returnStrings.ToArray();
	}
	
	public MRUIType UI {get {return _uiType;}}
	public bool ShowsForProgress(MRTutorialProgress progress)
	{
		// Checks the array in order; an empty array means the step shows for no progress.
		for (int i = 0; i < _showsForProgresses.Length; i++)
		{
			if (_showsForProgresses[i] == progress)
				return true;
		}
		
		return false;
	}
	
	public MRUITutorialState Type {get {return _type;}}
	public MRUITutorial.MRUITutorialStep TutorialStep {get {return _tutorialStep;}}
}
