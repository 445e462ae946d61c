using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The rally stage windows of the title screen: per rally (1..StageCount), its windows by level
/// (1..N).
/// </summary>
public class RallyStageInfoMgr : InfoMgrBase<RallyStageInfoMgr>
{
	/// <summary>
	/// One stage window: its prefab (Type) and the optional atlas prefab, sprite and title text.
	/// </summary>
	public class RallyStageInfo
	{
		public int Stage;
		public int Level;
		public string Type;
		public string LevelWindowAtlas;
		public string LevelWindowSprite;
		public string LabelTitle;
	}

	SortedDictionary<int, Dictionary<int, RallyStageInfo>> _stages = new SortedDictionary<int, Dictionary<int, RallyStageInfo>>();

	public int StageCount { get { return _stages.Count; } }

	public override void Rest() { _stages.Clear(); }

	protected override void ParseRow(XmlReader r)
	{
		RallyStageInfo info = new RallyStageInfo { Stage = XmlRow.Int(r, "Stage"), Level = XmlRow.Int(r, "Level"), Type = r["Type"], LevelWindowAtlas = r["LevelWindowAtlas"], LevelWindowSprite = r["LevelWindowSprite"], LabelTitle = r["LabelTitle"] };
		if (!_stages.ContainsKey(info.Stage))
		{
			_stages[info.Stage] = new Dictionary<int, RallyStageInfo>();
		}
		_stages[info.Stage][info.Level] = info;
	}

	public int GetStageCount(int stage) { return _stages.ContainsKey(stage) ? _stages[stage].Count : 0; }

	public RallyStageInfo GetStageInfoByLevel(int stage, int level) { return Find(_stages[stage], level); }
}
