/*
 * Task states, valued 0 for Init through 4 for Error.
 */
namespace CielaSpike
{
	using UnityEngine;
	using CielaSpike;

	public enum TaskState {
			Init,
			Running,
			Done,
			Cancelled,
			Error
	}
}
