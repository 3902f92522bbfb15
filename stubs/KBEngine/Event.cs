// Stand-in for the KBEngine client plugin: its event bus (Event). In-events go from the game scripts to the
// plugin and the entities, out-events from the plugin and the entities to the game scripts. Both are queued
// and delivered in the order fired when the driver (KBEMain) pumps them; handlers are public methods called
// by name through reflection with the fired arguments.
namespace KBEngine
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using UnityEngine;

	public static class Event
	{
		class Pair
		{
			public object obj;
			public string funcname;
			public MethodInfo method;
		}

		class EventObj
		{
			public Pair info;
			public string name;
			public object[] args;
		}

		static Dictionary<string, List<Pair>> events_out = new Dictionary<string, List<Pair>>();
		static Dictionary<string, List<Pair>> events_in = new Dictionary<string, List<Pair>>();
		static LinkedList<EventObj> firedEvents_out = new LinkedList<EventObj>();
		static LinkedList<EventObj> firedEvents_in = new LinkedList<EventObj>();

		public static bool registerOut(string eventname, object obj, string funcname)
		{
			return register(events_out, eventname, obj, funcname);
		}

		public static bool registerIn(string eventname, object obj, string funcname)
		{
			return register(events_in, eventname, obj, funcname);
		}

		public static void deregisterOut(object obj)
		{
			deregister(events_out, obj);
		}

		public static void deregisterIn(object obj)
		{
			deregister(events_in, obj);
		}

		public static bool hasRegisterOut(string eventname)
		{
			List<Pair> lst;
			return events_out.TryGetValue(eventname, out lst) && lst.Count > 0;
		}

		public static void fireOut(string eventname, params object[] args)
		{
			fire(events_out, firedEvents_out, eventname, args);
		}

		public static void fireIn(string eventname, params object[] args)
		{
			fire(events_in, firedEvents_in, eventname, args);
		}

		public static void fireAll(string eventname, params object[] args)
		{
			fireIn(eventname, args);
			fireOut(eventname, args);
		}

		public static void processOutEvents()
		{
			process(events_out, firedEvents_out);
		}

		public static void processInEvents()
		{
			process(events_in, firedEvents_in);
		}

		static bool register(Dictionary<string, List<Pair>> events, string eventname, object obj, string funcname)
		{
			MethodInfo method = obj.GetType().GetMethod(funcname);
			if (method == null)
			{
				Debug.LogError("Event::register: " + obj + " has no method " + funcname + " for " + eventname);
				return false;
			}

			List<Pair> lst;
			if (!events.TryGetValue(eventname, out lst))
			{
				lst = new List<Pair>();
				events.Add(eventname, lst);
			}

			foreach (Pair p in lst)
			{
				if (p.obj == obj && p.funcname == funcname)
					return false;
			}

			Pair pair = new Pair();
			pair.obj = obj;
			pair.funcname = funcname;
			pair.method = method;
			lst.Add(pair);
			return true;
		}

		static void deregister(Dictionary<string, List<Pair>> events, object obj)
		{
			foreach (List<Pair> lst in events.Values)
				lst.RemoveAll(p => p.obj == obj);
		}

		static void fire(Dictionary<string, List<Pair>> events, LinkedList<EventObj> fired, string eventname, object[] args)
		{
			List<Pair> lst;
			if (!events.TryGetValue(eventname, out lst) || lst.Count == 0)
				return;

			foreach (Pair p in lst)
			{
				EventObj eobj = new EventObj();
				eobj.info = p;
				eobj.name = eventname;
				eobj.args = args;
				fired.AddLast(eobj);
			}
		}

		static void process(Dictionary<string, List<Pair>> events, LinkedList<EventObj> fired)
		{
			// Events fired by the handlers themselves are delivered in the same pump, after the ones before them.
			while (fired.Count > 0)
			{
				EventObj eobj = fired.First.Value;
				fired.RemoveFirst();

				// A handler removed after the event was fired no longer receives it.
				List<Pair> lst;
				if (!events.TryGetValue(eobj.name, out lst) || !lst.Contains(eobj.info))
					continue;

				invoke(eobj.info.obj, eobj.info.method, eobj.args, "Event " + eobj.name);
			}
		}

		/// <summary>Calls method on obj with args converted to its parameter types; what the method throws is logged.</summary>
		internal static void invoke(object obj, MethodInfo method, object[] args, string what)
		{
			ParameterInfo[] ps = method.GetParameters();
			if (ps.Length != args.Length)
			{
				Debug.LogError(what + ": " + method.DeclaringType.Name + "." + method.Name + " takes " + ps.Length + " arguments, got " + args.Length);
				return;
			}

			object[] callArgs = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
				callArgs[i] = convert(args[i], ps[i].ParameterType);

			try
			{
				method.Invoke(obj, callArgs);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(what + ": " + method.DeclaringType.Name + "." + method.Name + " threw:");
				Debug.LogException(e.InnerException);
			}
		}

		/// <summary>Numeric arguments whose type differs from the parameter's are converted as a cast would.</summary>
		internal static object convert(object arg, Type to)
		{
			if (arg == null || to.IsInstanceOfType(arg))
				return arg;

			Type target = to.IsEnum ? Enum.GetUnderlyingType(to) : to;
			if (target.IsPrimitive && arg is IConvertible)
			{
				object v;
				if (target == typeof(bool))
					v = Convert.ToDouble(arg) != 0;
				else if (arg is float || arg is double || arg is decimal || target == typeof(float) || target == typeof(double))
					v = Convert.ChangeType(arg, target);
				else if (arg is bool)
					v = Convert.ChangeType((bool)arg ? 1 : 0, target);
				else
				{
					// integer to integer keeps the bits as an unchecked cast does
					ulong bits = unchecked(arg is ulong ? (ulong)arg : (ulong)Convert.ToInt64(arg));
					v = Convert.ChangeType(unchecked(target == typeof(ulong) ? bits : target == typeof(long) ? (long)bits :
						target == typeof(uint) ? (uint)bits : target == typeof(int) ? (int)bits :
						target == typeof(ushort) ? (ushort)bits : target == typeof(short) ? (short)bits :
						target == typeof(byte) ? (byte)bits : target == typeof(sbyte) ? (sbyte)bits : (object)(char)bits), target);
				}
				return to.IsEnum ? Enum.ToObject(to, v) : v;
			}
			return arg;
		}
	}
}
