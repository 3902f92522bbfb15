// Stand-in for the Unity engine: Animator with a plain state model. Nothing is animated; the Animator holds
// its parameters and a current state: a trigger moves it to the state of that name at its next update
// (after the scripts' LateUpdate each frame). Animation events are stand-in data on the Animator (`events`):
// see Animator.AnimationEventInfo.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string m_Name;

		/// <summary>True for the state's name, also given with its layer or sub-machine path ("subIdle.idle1").</summary>
		public bool IsName(string name)
		{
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

		/// <summary>Stand-in only: the state the animator starts in.</summary>
		public string defaultState = "";
		public AnimationEventInfo[] events = new AnimationEventInfo[0];

		[NonSerialized] private Dictionary<string, object> m_Params = new Dictionary<string, object>();
		[NonSerialized] private List<string> m_Triggers = new List<string>();
		[NonSerialized] private string m_State;
		[NonSerialized] private bool m_Initialized;
		[NonSerialized] private List<KeyValuePair<float, string>> m_PendingEvents = new List<KeyValuePair<float, string>>();

		private void EnsureStarted()
		{
			if (m_Initialized) return;
			m_Initialized = true;
			if (!string.IsNullOrEmpty(defaultState)) ChangeState(defaultState);
		}

		// ---- parameters ----
		private void Set(string name, object value, bool isDefault)
		{
			object old;
			bool changed = !m_Params.TryGetValue(name, out old) || !Equals(old, value);
			m_Params[name] = value;
			if (changed && !isDefault) ScheduleEvents(name);
		}

		public void SetBool(string name, bool value) { Set(name, value, !value); }
		public void SetInteger(string name, int value) { Set(name, value, value == 0); }

		public void SetTrigger(string name)
		{
			if (!m_Triggers.Contains(name)) m_Triggers.Add(name);
			ScheduleEvents(name);
		}

		public void ResetTrigger(string name) { m_Triggers.Remove(name); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			EnsureStarted();
			return new AnimatorStateInfo { m_Name = m_State };
		}

		private void ChangeState(string state)
		{
			m_State = state;
			ScheduleEvents(state);
		}

		private void ScheduleEvents(string on)
		{
			foreach (var e in events)
				if (e.on == on)
					m_PendingEvents.Add(new KeyValuePair<float, string>(Time.time + e.time, e.function));
		}

		/// <summary>One animator update: each trigger set changes the state, due animation events are sent.</summary>
		internal void Tick()
		{
			EnsureStarted();
			foreach (string t in m_Triggers) ChangeState(t);
			m_Triggers.Clear();
			foreach (var e in m_PendingEvents.ToArray())
			{
				if (e.Key > Time.time + 1e-5f) continue;
				m_PendingEvents.Remove(e);
				if (!isActiveAndEnabled) return;
				gameObject.SendMessage(e.Value, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>Stand-in only (engine loop, after LateUpdate): updates every enabled Animator of the scene.</summary>
		internal static void UpdateAll()
		{
			foreach (GameObject go in Engine.ActiveSceneObjects())
				foreach (var a in go.GetComponents<Animator>())
					if (a.isActiveAndEnabled) a.Tick();
		}
	}
}
