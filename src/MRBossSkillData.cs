/*
 * Serializable record naming which skill type a boss uses.
 */
using UnityEngine;

[System.Serializable]
public class MRBossSkillData
{
	public MRSkillType skillType;
}
