/*
 * Defines currency kinds and a serializable wallet of gold, crystal and friendship amounts. An
 * indexer reads or writes one amount by kind.
 */
using System;



using UnityEngine;



public enum MRCurrencyType

{

	Coin,

	Crystal,

	Friendship,

	Cash,

	Relive,

	// Coin as MRSkillSkillTime and the coin loot drop name it.

	Currency = Coin,

	Coins = Coin

}



[Serializable]

public class MRCurrency

{

	public int gold;



	public int crystal;



    public int friendship;



	public MRCurrency()

	{

	}



	/// <summary>
	/// f defaults to 0, so new MRCurrency(100, 5) holds 100 gold, 5 crystal and 0 friendship.
	/// </summary>
	public MRCurrency(int g, int c, int f = 0)

	{

		gold = g;

		crystal = c;



		friendship = f;

	}



	/// <summary>
	/// Only Coin and its aliases, Crystal and Friendship map to fields. Cash and Relive throw
	/// ArgumentOutOfRangeException on both get and set.
	/// </summary>
	public int this[MRCurrencyType type]

	{

		get

		{

			int result = 0;

			switch (type)

			{

				case MRCurrencyType.Coin:

					result = gold;

					break;



				case MRCurrencyType.Crystal:

					result = crystal;

					break;



				case MRCurrencyType.Friendship:

					result = friendship;

					break;



				default:

					throw new ArgumentOutOfRangeException();

			}

			return result;

		}

		set

		{

			switch (type)

			{

				case MRCurrencyType.Coin:

					gold = value;

					break;



				case MRCurrencyType.Crystal:

					crystal = value;

					break;



				case MRCurrencyType.Friendship:

					friendship = value;

					break;



				default:

					throw new ArgumentOutOfRangeException();

			}

		}

	}

}
