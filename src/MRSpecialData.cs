/*
 * Holds the scaling state for special NPCs and monsters, plus a container of progress fields. The
 * NPC and monster classes keep multiplicative increments that start at 1. LevelUp multiplies
 * health by a random factor between 1.3 and 1.6 and strength by one between 1.1 and 1.4. Reset
 * puts all three back to 1. MRSpecialData bundles one of each with group, level, round and
 * distance counters.
 */
using System.Collections.Generic;
using UnityEngine;

public class MRSpecialNPCData
{
    public float HealthIncrement;
    public float StrengthIncrement;
    public float SpeedIncrement;
    public MRSpecialNPCData(float health = 1, float strength = 1, float speed = 1)
    {
        HealthIncrement = health;
        StrengthIncrement = strength;
        SpeedIncrement = speed;
    }
    /// <summary>
    /// With isOne true, both health and strength grow. Otherwise Random.Range(0, 4) picks 0 to 3,
    /// since the integer maximum is exclusive. Cases 0 and 3 both grow both stats, so that happens
    /// half the time, and each single stat grows alone a quarter of the time. SpeedIncrement is
    /// left unchanged here.
    /// </summary>
    public void LevelUp(bool isOne = true)
    {
        if (isOne)
        {
            HealthIncrement *= Random.Range(1.3f, 1.6f);
            StrengthIncrement *= Random.Range(1.1f, 1.4f);
        }
        else
        {
            var n = Random.Range(0, 4);
            switch (n)
            {
                case 0:
                    HealthIncrement *= Random.Range(1.3f, 1.6f);
                    StrengthIncrement *= Random.Range(1.1f, 1.4f);
                    break;
                case 1:
                    StrengthIncrement *= Random.Range(1.1f, 1.4f);
                    break;
                case 2:
                    HealthIncrement *= Random.Range(1.3f, 1.6f);
                    break;
                case 3:
                    HealthIncrement *= Random.Range(1.3f, 1.6f);
                    StrengthIncrement *= Random.Range(1.1f, 1.4f);
                    break;
            }
        }
    }

    public void Reset()
    {
        HealthIncrement = 1;
        StrengthIncrement = 1;
        SpeedIncrement = 1;
    }
}
public class MRSpecialMonsterData
{
    public float HealthIncrement;
    public float StrengthIncrement;
    public float SpeedIncrement;
    public MRSpecialMonsterData(float health = 1, float strength = 1, float speed = 1)
    {
        HealthIncrement = health;
        StrengthIncrement = strength;
        SpeedIncrement = speed;
    }
    /// <summary>
    /// An index of -1 means choose at random: Random.Range(0, 3) yields 0, 1 or 2. Speed grows by
    /// exactly 1.2, so 1 becomes 1.2 and then 1.44. Any other index changes nothing.
    /// </summary>
    public void LevelUp(int index = -1)
    {
        if (index == -1)
        {
            index = Random.Range(0, 3);
        }
        switch (index)
        {
            case 0:
                HealthIncrement *= Random.Range(1.3f, 1.6f);
                break;
            case 1:
                StrengthIncrement *= Random.Range(1.1f, 1.4f);
                break;
            case 2:
                SpeedIncrement *= 1.2f;
                break;
        }
    }

    public void Reset()
    {
        HealthIncrement = 1;
        StrengthIncrement = 1;
        SpeedIncrement = 1;
    }
}
public class MRSpecialData {
    public GamePlayInfo Info;
    public GameObject Triggers;
    public List<int> GroupIndexList;
    public int CurIndex;
    public int GroupIndex;
    public int GroupLevel;
    public int NpcLevel;
    public int RoundLevel;
    public MRSpecialNPCData NpcData;
    public MRSpecialMonsterData MonsterData;
    public bool IsFirstStart = true;
    public int FadeDistance;
    public int MaxDistance;
}
