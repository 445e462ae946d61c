/*
 * Serializable per-boss record whose Reset restores the first-encounter flag but leaves bossType
 * as is.
 */
using System;

[Serializable]
public class MRBossProfile
{
	public BossType bossType = BossType.NULL;
	public bool firstEncounter = true;
	public void Reset()
	{
		this.firstEncounter = true;
	}
}
