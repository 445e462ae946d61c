/*
 * Maps a stage number to a fixed race tip string. Any stage outside a method's cases yields an
 * empty string.
 */
using System;




using UnityEngine;



public static class MRRaceBehaveTip

{

	/// <summary>
	/// Formats the counter directly, so 3 gives "HIT COMBO * 3".
	/// </summary>
	public static string GetHitComboTip(int counter)

	{

		return String.Format("HIT COMBO * {0}", counter);

	}



	public static string GetStartTip(int stage)

	{

		switch (stage)

		{

			case 0:

				return "GOOD START! +_b 50";



			case 1:

				return "GREAT START! +_b 100";



			case 2:

				return "PERFECT START! +_b 200";



			default:

				return String.Empty;

		}

	}



	public static string GetDashTip(int stage)

	{

		switch (stage)

		{

			case 0:

				return "GOOD DASH! +_b 20";



			case 1:

				return "GREAT DASH! +_b 40";



			case 2:

				return "PERFECT DASH! +_b 80";



			default:

				return String.Empty;

		}

	}



	/// <summary>
	/// Stages here run from 1 to 4, unlike the start and dash tips, which start at 0. So 0 returns
	/// an empty string.
	/// </summary>
	public static string GetAttackTip(int stage)

	{

		switch (stage)

		{

			case 1:

				return "LIGHT ATTACT! +_y 40";



			case 2:

				return "MEDIUM ATTACK! +_y 80";



			case 3:

				return "HEAVY ATTACK! +_y 120";



			case 4:

				return "ULTRA ATTACK! +_y 160";



			default:

				return String.Empty;

		}

	}

}
