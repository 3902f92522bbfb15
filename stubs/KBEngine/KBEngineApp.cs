// Stand-in for the KBEngine client plugin: the client application (KBEngineApp). It holds the entities the
// server created for this client, handles the in-events login and reLoginBaseapp, fires the plugin's
// out-events, and talks to the in-process game server stand-in (ServerStandIn) instead of a network.
namespace KBEngine
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using UnityEngine;

	public class KBEngineApp
	{
		public static KBEngineApp app = null;

		public int entity_id = 0;
		public Dictionary<Int32, Entity> entities = new Dictionary<Int32, Entity>();
		public string playerName = "";

		public string username = "";
		public string clientVersion = "1.0.0";
		public string clientScriptVersion = "1.0.0";

		internal ServerStandIn server;
		internal bool connected = false;
		byte[] serverdatas_ = new byte[0];

		// error codes the server stand-in answers with, and their names
		public const UInt16 ERR_NAME_PASSWORD = 4;
		public const UInt16 ERR_NAME = 5;
		static Dictionary<UInt16, string> serverErrs = new Dictionary<UInt16, string>()
		{
			{ERR_NAME_PASSWORD, "NAME_PASSWORD"},
			{ERR_NAME, "NAME"},
		};

		public KBEngineApp(string ip, int port)
		{
			if (app != null)
				app.destroy();
			app = this;
			server = new ServerStandIn(this);
			Event.registerIn("login", this, "login");
			Event.registerIn("reLoginBaseapp", this, "reLoginBaseapp");
		}

		public void destroy()
		{
			Event.deregisterIn(this);
			clearEntities();
			connected = false;
			if (app == this)
				app = null;
		}

		public Entity player()
		{
			Entity e;
			if (entities.TryGetValue(entity_id, out e))
				return e;
			return null;
		}

		public Entity findEntity(Int32 entityID)
		{
			Entity e;
			if (entities.TryGetValue(entityID, out e))
				return e;
			return null;
		}

		public string serverErr(UInt16 id)
		{
			string s;
			if (serverErrs.TryGetValue(id, out s))
				return s;
			return "";
		}

		public byte[] serverdatas()
		{
			return serverdatas_;
		}

		// in-event
		public void login(string username, string password, byte[] datas)
		{
			this.username = username;
			clearEntities();
			connected = true;
			Event.fireOut("onConnectStatus", new object[] { true });
			server.login(username, password, playerName, clientVersion, clientScriptVersion);
		}

		// in-event
		public void reLoginBaseapp()
		{
			if (!server.canRelogin(username))
			{
				connected = false;
				Event.fireOut("onConnectStatus", new object[] { false });
				return;
			}
			connected = true;
			Event.fireOut("onConnectStatus", new object[] { true });
		}

		/// <summary>Stand-in only: cuts the connection as a network drop would.</summary>
		public void dropConnection()
		{
			if (!connected)
				return;
			connected = false;
			Event.fireOut("onDisableConnect", new object[] { });
		}

		/// <summary>Runs the server stand-in for this frame (the driver calls it between the event pumps).</summary>
		public void process()
		{
			server.process();
		}

		internal void sendCall(Entity entity, bool cell, string methodname, object[] args)
		{
			if (!connected)
			{
				Debug.LogWarning("KBEngineApp: not connected, " + (cell ? "cellCall " : "baseCall ") + methodname + " dropped");
				return;
			}
			server.receive(entity.id, cell, methodname, args);
		}

		// ---- what the server stand-in's messages do on the client ----

		/// <summary>The server created an entity for this client: properties first, then __init__.</summary>
		internal void createEntity(string className, int id, Dictionary<string, object> props, bool isPlayer)
		{
			Entity e = (Entity)Activator.CreateInstance(typeof(Entity).Assembly.GetType("KBEngine." + className));
			e.id = id;
			e.className = className;
			foreach (KeyValuePair<string, object> kv in props)
				e.defpropertys[kv.Key] = kv.Value;
			entities[id] = e;
			if (isPlayer)
				entity_id = id;
			e.__init__();
			e.inited = true;
		}

		internal void enterWorld(int id, Vector3 position, Vector3 direction)
		{
			Entity e = findEntity(id);
			if (e == null)
				return;
			e.position = position;
			e.direction = direction;
			e.inWorld = true;
			e.onEnterWorld();
			Event.fireOut("onEnterWorld", new object[] { e });
		}

		internal void leaveWorld(int id)
		{
			Entity e = findEntity(id);
			if (e == null || !e.inWorld)
				return;
			e.onLeaveWorld();
			e.inWorld = false;
			Event.fireOut("onLeaveWorld", new object[] { e });
		}

		internal void destroyEntity(int id)
		{
			Entity e = findEntity(id);
			if (e == null)
				return;
			leaveWorld(id);
			e.onDestroy();
			entities.Remove(id);
			if (entity_id == id)
				entity_id = 0;
		}

		internal void clearEntities()
		{
			foreach (int id in new List<int>(entities.Keys))
				destroyEntity(id);
			entity_id = 0;
		}

		internal void callEntity(int id, string methodname, params object[] args)
		{
			Entity e = findEntity(id);
			if (e == null)
				return;
			MethodInfo m = e.GetType().GetMethod(methodname);
			if (m == null)
			{
				Debug.LogError("KBEngineApp: " + e.className + " has no method " + methodname);
				return;
			}
			Event.invoke(e, m, args, "remote call");
		}

		internal void setProperty(int id, string name, object value)
		{
			Entity e = findEntity(id);
			if (e != null)
				e.setDefinedProperty(name, value);
		}
	}
}
