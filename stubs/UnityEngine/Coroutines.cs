// Stand-in for the Unity engine: coroutines, the yield instructions and Invoke timers, run by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_Until;
		public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_Until; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal Coroutines.Wait m_Wait;
		internal object m_WaitObject;
		internal float m_WaitUntil;
		internal int m_LastStepFrame = -1;
		internal bool m_Done;
		internal bool m_Failed;
		internal Coroutine() { }
	}

	internal static class Coroutines
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Custom, Coroutine }

		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public bool cancelled;
		}
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

		// the first part runs now, as in Unity
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = owner };
			co.m_Stack.Push(routine);
			s_Running.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.m_LastStepFrame = Time.frameCount;
			// A coroutine that keeps going without a real wait is cut off after 100000 steps and
			// logged as an error here, where Unity has no such limit. Such steps include popping
			// finished nested routines, yielding already finished coroutines and pushing nested
			// enumerators.
			for (int guard = 0; guard < 100000; guard++)
			{
				if (co.m_Done) return;
				if (co.m_Owner.m_Destroyed) { Finish(co); return; }
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					co.m_Failed = true;
					Finish(co);
					return;
				}
				if (co.m_Done) return;
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				co.m_WaitObject = y;
				if (y == null) { co.m_Wait = Wait.NextFrame; return; }
				if (y is WaitForSeconds ws) { co.m_Wait = Wait.Seconds; co.m_WaitUntil = Time.time + ws.m_Seconds; return; }
				if (y is WaitForEndOfFrame) { co.m_Wait = Wait.EndOfFrame; return; }
				if (y is Coroutine c)
				{
					// a coroutine that died of an exception never resumes the ones waiting for it
					if (c.m_Failed) { co.m_Failed = true; Finish(co); return; }
					if (c.m_Done) continue;
					co.m_Wait = Wait.Coroutine;
					return;
				}
				if (y is CustomYieldInstruction) { co.m_Wait = Wait.Custom; return; }
				if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
				co.m_Wait = Wait.NextFrame;
				return;
			}
			Debug.LogError("Coroutine of " + co.m_Owner.name + " does not yield");
			Finish(co);
		}

		static void Finish(Coroutine co)
		{
			if (co.m_Done) return;
			co.m_Done = true;
			s_Running.Remove(co);
			// coroutines waiting for this one go on at once
			foreach (Coroutine w in s_Running.ToArray())
				if (!w.m_Done && w.m_Wait == Wait.Coroutine && w.m_WaitObject == co && !w.m_Owner.m_Destroyed)
				{
					if (co.m_Failed) { w.m_Failed = true; Finish(w); }
					else Step(w);
				}
		}

		static bool Ready(Coroutine co)
		{
			switch (co.m_Wait)
			{
				case Wait.NextFrame: return true;
				case Wait.Seconds: return Time.time >= co.m_WaitUntil - 1e-5f;
				case Wait.Coroutine: return ((Coroutine)co.m_WaitObject).m_Done;
				case Wait.Custom:
					try { return !((CustomYieldInstruction)co.m_WaitObject).keepWaiting; }
					catch (Exception e) { Debug.LogException(e); Finish(co); return false; }
				default: return false;
			}
		}

		static void RunWhere(Func<Coroutine, bool> phase)
		{
			foreach (Coroutine co in s_Running.ToArray())
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed) { Finish(co); continue; }
				if (!phase(co)) continue;
				Step(co);
			}
		}

		internal static void RunFrame()
		{
			int frame = Time.frameCount;
			RunWhere(co => co.m_LastStepFrame != frame && co.m_Wait != Wait.EndOfFrame && Ready(co));
		}

		internal static void RunEndOfFrame()
		{
			RunWhere(co => co.m_Wait == Wait.EndOfFrame);
		}

		internal static void Stop(MonoBehaviour owner, Coroutine routine)
		{
			if (routine == null || routine.m_Owner != owner) return;
			Finish(routine);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Running.ToArray())
				if (co.m_Owner == owner) Finish(co);
		}

		// the owner is destroyed: its coroutines and invokes end
		internal static void Forget(MonoBehaviour owner)
		{
			StopAll(owner);
			foreach (InvokeEntry e in s_Invokes) if (e.owner == owner) e.cancelled = true;
		}

		// ---- invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + Math.Max(0f, time) });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (e.owner == owner && e.method == method) e.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (!e.cancelled && e.owner == owner && e.method == method) return true;
			return false;
		}

		internal static void RunInvokes()
		{
			InvokeEntry[] all = s_Invokes.ToArray();
			foreach (InvokeEntry e in all)
			{
				if (e.cancelled || e.owner.m_Destroyed) { e.cancelled = true; continue; }
				if (e.time > Time.time + 1e-5f) continue;
				e.cancelled = true;
				MethodInfo m = Messages.Find(e.owner.GetType(), e.method);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
					continue;
				}
				Engine.Invoke(e.owner, m, null);
			}
			s_Invokes.RemoveAll(x => x.cancelled);
		}
	}
}
