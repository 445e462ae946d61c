/*
 * Plain data holder pairing a monster ID and level with a health value.
 */
using UnityEngine;

public class HealthBaseInfo
{
  
    public int MonsterID;
    public int Level;
    public int Health;

    public HealthBaseInfo()
	{

	}
}
