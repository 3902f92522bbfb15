// Stand-in for the KBEngine client plugin: the client-side entity (Entity), base of the game's own entity
// classes (KBEngine.Player, Tank, AiTank). Remote calls (baseCall/cellCall) go to the in-process game server
// stand-in; the server sets properties through the plugin, which calls the entity's set_<name>(old) hooks.
namespace KBEngine
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using UnityEngine;

	public class Entity
	{
		public int id = 0;
		public string className = "";
		public Vector3 position = Vector3.zero;
		public Vector3 direction = Vector3.zero;
		public object renderObj = null;
		public UInt64 playerDBID = 0;

		internal bool inWorld = false;
		internal bool inited = false;
		internal Dictionary<string, object> defpropertys = new Dictionary<string, object>();

		public virtual void __init__()
		{
		}

		public virtual void onDestroy()
		{
		}

		public virtual void onEnterWorld()
		{
		}

		public virtual void onLeaveWorld()
		{
		}

		public bool isPlayer()
		{
			return KBEngineApp.app != null && id == KBEngineApp.app.entity_id;
		}

		public object getDefinedPropterty(string name)
		{
			object v;
			if (defpropertys.TryGetValue(name, out v))
				return v;
			return null;
		}

		public void baseCall(string methodname, params object[] arguments)
		{
			KBEngineApp.app.sendCall(this, false, methodname, arguments);
		}

		public void cellCall(string methodname, params object[] arguments)
		{
			KBEngineApp.app.sendCall(this, true, methodname, arguments);
		}

		/// <summary>A property value from the server: stored, then set_name(old) is called once the entity is initialised.</summary>
		internal void setDefinedProperty(string name, object value)
		{
			object old = getDefinedPropterty(name);
			defpropertys[name] = value;
			if (!inited)
				return;

			MethodInfo m = GetType().GetMethod("set_" + name);
			if (m != null)
				Event.invoke(this, m, new object[] { old }, "set_" + name);
		}
	}
}
