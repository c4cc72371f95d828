// Stand-in of the Unity engine (scripts, coroutines, Invoke): written from the game's callers so
// that the scripts build and run on plain .NET. Coroutines and Invoke run on scaled time.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			return EngineHost.StartRoutine(this, (IEnumerator)EngineHost.Find(GetType(), methodName).Invoke(this, new object[] { value }), methodName);
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineHost.routines) if (c.owner == this && c.name == methodName) c.stopped = true;
		}
		public void StopAllCoroutines() { EngineHost.StopRoutines(this); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineHost.invokes.Add(new Coroutine { owner = this, name = methodName, resumeAt = Time.now + time, repeat = repeatRate, readyFrame = EngineHost.frame + 1 });
		}
		public void CancelInvoke(string methodName) { EngineHost.invokes.RemoveAll(i => i.owner == this && i.name == methodName); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal double resumeAt, repeat;
		internal int readyFrame;
		internal bool stopped;
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class AsyncOperation
	{
		/// <summary>
		/// Unity's AsyncOperation also reports progress; this one only turns isDone true once the
		/// host loads the pending scene.
		/// </summary>
		public bool isDone { get; internal set; }
	}
}
