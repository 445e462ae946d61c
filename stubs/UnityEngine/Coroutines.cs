// Stand-in for Unity's yield instructions, Coroutine and AsyncOperation.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// A coroutine waits while keepWaiting is true.
	public abstract class CustomYieldInstruction
	{
		internal abstract bool keepWaiting { get; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		internal float progressValue;
		internal virtual bool isDone { get { return done; } }
		public virtual float progress { get { return progressValue; } }
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal object wait;          // what the last yield waits for (null: next frame)
		internal float resumeAt;       // WaitForSeconds: scaled time to go on
		internal bool endOfFrame, done;
		internal int lastFrame = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal void Stop()
		{
			done = true;
			owner.routines.Remove(this);
		}
	}
}
