using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The friend-count reward tiers, in ascending required friends.
/// </summary>
public class FriendRewardInfoMgr : InfoMgrBase<FriendRewardInfoMgr>
{
	List<FriendRewardInfo> _infos = new List<FriendRewardInfo>();

	public override void Rest() { _infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		FriendRewardInfo info = new FriendRewardInfo();
		info.parseXML(reader);
		_infos.Add(info);
		_infos.Sort((a, b) => a.RequireFriend.CompareTo(b.RequireFriend));
	}

	public FriendRewardInfo GetFriendRewardInfoByCount(int count) { return _infos.Find(i => i.RequireFriend == count); }

	/// <summary>
	/// The next tier's required friends, or -1 after the last tier.
	/// </summary>
	public int GetNextRequireAmount(int count)
	{
		FriendRewardInfo next = _infos.Find(i => i.RequireFriend > count);
		return next != null ? next.RequireFriend : -1;
	}
}
