// Stand-in of the Unity engine: coroutines and what they may wait on. A coroutine runs at once up to
// its first yield, as in Unity; the frame loop resumes it after Update once what it waits on is over:
// `null` waits one frame, WaitForSeconds waits game time, a Coroutine waits until that one ends,
// an AsyncOperation or WWW until it is done.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		object waitingOn;
		int yieldFrame;
		float resumeTime;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal bool Ready()
		{
			if (waitingOn is WaitForSeconds)
				return Time.time >= resumeTime;
			if (waitingOn is Coroutine)
				return ((Coroutine)waitingOn).done;
			if (waitingOn is AsyncOperation)
				return ((AsyncOperation)waitingOn).isDone;
			if (waitingOn is WWW)
				return ((WWW)waitingOn).isDone;
			return Time.frameCount > yieldFrame;
		}

		internal void MoveNext()
		{
			bool more;
			try
			{
				more = routine.MoveNext();
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				done = true;
				owner.coroutines.Remove(this);
				return;
			}
			waitingOn = routine.Current;
			yieldFrame = Time.frameCount;
			if (waitingOn is WaitForSeconds)
				resumeTime = Time.time + ((WaitForSeconds)waitingOn).seconds;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string levelName;
		internal bool additive;

		public bool isDone { get; internal set; }
	}
}
