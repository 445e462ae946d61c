using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A random item spot: its level tag (0/6 race, 1 time attack, 7 balloon), the share of the
/// track it lies in, the chance it appears (Rate), and the pickups it may turn into with their
/// weights (ObjectRates, same order as ObjectTypes; none: equal).
/// </summary>
public class RandomItemInfo
{
	public int ID;
	public int Level;
	public float RangeMin;
	public float RangeMax;
	public float Rate;
	public List<int> ObjectTypes;
	public float[] ObjectRates;

	public RandomItemInfo(XmlReader r)
	{
		ID = XmlRow.Int(r, "ID");
		Level = XmlRow.Int(r, "Level");
		RangeMin = XmlRow.Float(r, "RangeMin");
		RangeMax = XmlRow.Float(r, "RangeMax");
		Rate = XmlRow.Float(r, "Rate", 1f);
		ObjectTypes = new List<int>(XmlRow.Ints(r, "ObjectTypes"));
		ObjectRates = XmlRow.Floats(r, "ObjectRates");
	}
}

/// <summary>
/// The random item spots, by id.
/// </summary>
public class RandomItemInfoMgr : InfoMgrBase<RandomItemInfoMgr>
{
	public Dictionary<int, RandomItemInfo> Infos = new Dictionary<int, RandomItemInfo>();

	public override void Rest() { Infos.Clear(); }

	protected override void ParseRow(XmlReader reader)
	{
		RandomItemInfo info = new RandomItemInfo(reader);
		Infos[info.ID] = info;
	}

	/// <summary>
	/// The pickup type that a roll in [0, 1] picks from the spot's weighted types.
	/// </summary>
	public int GetTypeByRate(int randomID, float rate)
	{
		RandomItemInfo info = Infos[randomID];
		float total = 0f;
		for (int i = 0; i < info.ObjectTypes.Count; i++)
		{
			total += i < info.ObjectRates.Length ? info.ObjectRates[i] : 1f;
		}
		float sum = 0f;
		for (int i = 0; i < info.ObjectTypes.Count; i++)
		{
			sum += (i < info.ObjectRates.Length ? info.ObjectRates[i] : 1f) / total;
			if (rate <= sum)
			{
				return info.ObjectTypes[i];
			}
		}
		return info.ObjectTypes[info.ObjectTypes.Count - 1];
	}
}
