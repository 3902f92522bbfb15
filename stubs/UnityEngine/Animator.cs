// Stand-in for the Unity engine: Animator with a plain state model. Nothing is animated; the Animator holds
// its parameters and a current state: a trigger named like a state moves it to that state at its next
// update (after the scripts' Update each frame). On a state change the StateMachineBehaviours in
// `behaviours` get OnStateExit/OnStateEnter. Animation events are stand-in data on the Animator (`events`):
// see Animator.AnimationEventInfo.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		/// <summary>Stand-in only: the controller's state names; empty means any trigger names a state.</summary>
		public string[] states = new string[0];
		/// <summary>Stand-in only: the state the animator starts in.</summary>
		public string defaultState = "";
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;

		/// <summary>True for the state's name, also given with its layer or sub-machine path ("subIdle.idle1").</summary>
		public bool IsName(string name)
		{
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(m_Name)) return false;
			if (name == m_Name) return true;
			int dot = name.LastIndexOf('.');
			return dot >= 0 && name.Substring(dot + 1) == m_Name;
		}
	}

	public abstract class StateMachineBehaviour : Object
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour
	{
		/// <summary>Stand-in only: an animation event. When the state named `on` is entered, or the parameter
		/// named `on` is set to a new value other than 0/false (or the trigger `on` is set), the method
		/// `function` is called on the Animator's object `time` seconds later, as a clip's event would.</summary>
		[Serializable]
		public class AnimationEventInfo
		{
			public string on = "";
			public float time;
			public string function = "";
		}

		public RuntimeAnimatorController runtimeAnimatorController;
		/// <summary>Stand-in only: overrides the controller's start state when set.</summary>
		public string defaultState = "";
		public AnimationEventInfo[] events = new AnimationEventInfo[0];
		public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

		[NonSerialized] private Dictionary<string, object> m_Params;
		[NonSerialized] private List<string> m_Triggers;
		[NonSerialized] private string m_State;
		[NonSerialized] private bool m_Initialized;
		[NonSerialized] private List<KeyValuePair<float, string>> m_PendingEvents;

		private Dictionary<string, object> Params { get { return m_Params ?? (m_Params = new Dictionary<string, object>()); } }
		private List<string> Triggers { get { return m_Triggers ?? (m_Triggers = new List<string>()); } }
		private List<KeyValuePair<float, string>> PendingEvents { get { return m_PendingEvents ?? (m_PendingEvents = new List<KeyValuePair<float, string>>()); } }

		private void EnsureStarted()
		{
			if (m_Initialized) return;
			m_Initialized = true;
			string start = !string.IsNullOrEmpty(defaultState) ? defaultState : (runtimeAnimatorController != null ? runtimeAnimatorController.defaultState : "");
			if (!string.IsNullOrEmpty(start)) ChangeState(start);
		}

		private bool IsState(string name)
		{
			if (runtimeAnimatorController == null || runtimeAnimatorController.states == null || runtimeAnimatorController.states.Length == 0) return true;
			return Array.IndexOf(runtimeAnimatorController.states, name) >= 0;
		}

		// ---- parameters ----
		private void Set(string name, object value, bool isDefault)
		{
			object old;
			bool changed = !Params.TryGetValue(name, out old) || !Equals(old, value);
			Params[name] = value;
			if (changed && !isDefault) ScheduleEvents(name);
		}

		public void SetBool(string name, bool value) { Set(name, value, !value); }
		public void SetInteger(string name, int value) { Set(name, value, value == 0); }

		public void SetTrigger(string name)
		{
			if (!Triggers.Contains(name)) Triggers.Add(name);
			ScheduleEvents(name);
		}

		public void ResetTrigger(string name) { Triggers.Remove(name); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			EnsureStarted();
			return Info();
		}

		private AnimatorStateInfo Info()
		{
			return new AnimatorStateInfo { m_Name = m_State };
		}

		private void ChangeState(string state)
		{
			if (m_State != null)
			{
				var old = Info();
				foreach (var b in behaviours.ToArray())
				{
					try { if (b != null) b.OnStateExit(this, old, 0); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}
			m_State = state;
			var info = Info();
			foreach (var b in behaviours.ToArray())
			{
				try { if (b != null) b.OnStateEnter(this, info, 0); }
				catch (Exception e) { Debug.LogException(e); }
			}
			ScheduleEvents(state);
		}

		private void ScheduleEvents(string on)
		{
			if (events == null) return;
			foreach (var e in events)
				if (e != null && e.on == on && !string.IsNullOrEmpty(e.function))
					PendingEvents.Add(new KeyValuePair<float, string>(Time.time + e.time, e.function));
		}

		/// <summary>One animator update: a trigger naming a state changes the state, due animation events
		/// are sent.</summary>
		internal void Tick()
		{
			EnsureStarted();
			foreach (string t in Triggers.ToArray())
			{
				if (!IsState(t)) continue;
				Triggers.Remove(t);
				ChangeState(t);
			}
			if (m_PendingEvents == null || m_PendingEvents.Count == 0) return;
			foreach (var e in m_PendingEvents.ToArray())
			{
				if (e.Key > Time.time + 1e-5f) continue;
				m_PendingEvents.Remove(e);
				if (this == null || !isActiveAndEnabled) return;
				gameObject.SendMessage(e.Value, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>Stand-in only (engine loop, after LateUpdate): updates every enabled Animator of the scene.</summary>
		public static void UpdateAll()
		{
			foreach (GameObject go in Engine.ActiveSceneObjects())
				foreach (var a in go.GetComponents<Animator>())
					if (a != null && a.isActiveAndEnabled) a.Tick();
		}
	}
}
