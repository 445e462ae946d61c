/*
 * Enums for the CALVINEX login stages and the kinds of account.
 */
using UnityEngine;


namespace CALVINEX
{
	public enum LoginStage
	{
		Auth,
		GetInfo
	}
	
	public enum AccountType
	{
		CALVINEX,
		ThirdPart
	}
}
