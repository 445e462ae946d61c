/*
 * Handlers turn a received string into parsed data and execute with such data and a NetCode.
 */
using UnityEngine;

namespace CALVINEX
{
	public interface INetworkHandlerBase
	{
		void Execute(NetDataBase param, NetCode code);
		NetDataBase ParseReceieve(string param);
	}

	public enum NetCode
	{
		None,
		TimeOut,
		RequestError,
		RespondSuccess,
		RespondError,
	}
}
