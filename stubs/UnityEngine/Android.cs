// Stand-in for the Unity engine: the Android bridge (AndroidJavaObject/Class/Proxy, AndroidJNI,
// AndroidJNIHelper, jvalue). It answers as a phone without the apps and SDKs the game asks for would:
// a Java class that is not on the phone throws AndroidJavaException (ClassNotFoundException) from
// AndroidJavaObject/AndroidJavaClass and gives IntPtr.Zero from AndroidJNI.FindClass; JNI calls on it
// return defaults. The phone has only what the game's launcher code touches: UnityPlayer.currentActivity
// (getPackageManager, startActivity), PackageManager (no app installed: getLaunchIntentForPackage gives
// null), Intent and Uri. An intent for a web address opens it (Application.OpenURL); any other address
// has no app to handle it (ActivityNotFoundException).
//
// Registration point (stand-in only): AndroidJavaObject.RegisterClass(javaName, handler) puts a Java class
// on the phone, e.g. a voice SDK stand-in; AndroidJNI.FindClass finds it too.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public delegate object AndroidJavaHandler(AndroidJavaObject self, string member, object[] args);

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

#pragma warning disable CS8981 // the bridge's own lower-case name
	public struct jvalue
	{
		public bool z;
		public sbyte b;
		public char c;
		public short s;
		public int i;
		public long j;
		public float f;
		public double d;
		public IntPtr l;
	}
#pragma warning restore CS8981

	public class AndroidJavaObject : IDisposable
	{
		private static readonly Dictionary<string, AndroidJavaHandler> s_Classes = new Dictionary<string, AndroidJavaHandler>();

		/// <summary>Stand-in only: puts the Java class javaName ("a.b.C") on the phone (see the top of this file).</summary>
		public static void RegisterClass(string javaName, AndroidJavaHandler handler)
		{
			s_Classes[javaName.Replace('/', '.')] = handler;
		}

		internal static AndroidJavaHandler FindHandler(string javaName)
		{
			AndroidJavaHandler h;
			s_Classes.TryGetValue(javaName.Replace('/', '.'), out h);
			return h;
		}

		private AndroidJavaHandler m_Handler;
		private IntPtr m_Raw;

		/// <summary>Stand-in only: the Java object's own data, for handlers (e.g. the text of a Uri).</summary>
		public object value;

		protected AndroidJavaObject() { }

		public AndroidJavaObject(string className, params object[] args)
		{
			Bind(className);
			value = m_Handler(this, "<init>", args);
		}

		internal void Bind(string className)
		{
			m_Handler = FindHandler(className);
			if (m_Handler == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className.Replace('/', '.'));
		}

		/// <summary>Stand-in only: a Java object of a registered class, for handlers to return.</summary>
		public static AndroidJavaObject Wrap(string className, object value)
		{
			var o = new AndroidJavaObject();
			o.Bind(className);
			o.value = value;
			return o;
		}

		protected virtual AndroidJavaObject Self { get { return this; } }

		public void Call(string methodName, params object[] args) { m_Handler(Self, methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Convert<T>(m_Handler(Self, methodName, args)); }
		public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(m_Handler(null, methodName, args)); }
		public T GetStatic<T>(string fieldName) { return Convert<T>(m_Handler(null, fieldName, new object[0])); }

		public IntPtr GetRawObject()
		{
			if (m_Raw == IntPtr.Zero) m_Raw = AndroidJNI.NewRef(this);
			return m_Raw;
		}

		public void Dispose()
		{
			if (m_Raw != IntPtr.Zero) AndroidJNI.DeleteLocalRef(m_Raw);
			m_Raw = IntPtr.Zero;
		}

		internal static T Convert<T>(object v)
		{
			if (v == null) return default(T);
			if (v is T) return (T)v;
			return (T)System.Convert.ChangeType(v, typeof(T));
		}

		// ---- the phone ----
		static AndroidJavaObject()
		{
			AndroidJavaObject activity = null;
			RegisterClass("com.unity3d.player.UnityPlayer", (self, m, a) =>
			{
				if (m == "currentActivity") return activity ?? (activity = Wrap("android.app.Activity", null));
				throw NoMember("com.unity3d.player.UnityPlayer", m);
			});
			RegisterClass("android.app.Activity", (self, m, a) =>
			{
				if (m == "getPackageManager") return Wrap("android.content.pm.PackageManager", null);
				if (m == "startActivity")
				{
					var intent = a.Length > 0 ? a[0] as AndroidJavaObject : null;
					string url = intent != null ? ((object[])intent.value)[1] as string : null;
					if (url != null && (url.StartsWith("http://") || url.StartsWith("https://"))) { Application.OpenURL(url); return null; }
					throw new AndroidJavaException("android.content.ActivityNotFoundException: No Activity found to handle Intent { dat=" + url + " }");
				}
				throw NoMember("android.app.Activity", m);
			});
			RegisterClass("android.content.pm.PackageManager", (self, m, a) =>
			{
				if (m == "getLaunchIntentForPackage") return null;
				throw NoMember("android.content.pm.PackageManager", m);
			});
			RegisterClass("android.content.Intent", (self, m, a) =>
			{
				if (m == "<init>") return new object[2];
				if (m == "ACTION_VIEW") return "android.intent.action.VIEW";
				if (m == "setAction" && self != null) { ((object[])self.value)[0] = a[0]; return self; }
				if (m == "setData" && self != null) { var uri = a[0] as AndroidJavaObject; ((object[])self.value)[1] = uri != null ? uri.value : null; return self; }
				throw NoMember("android.content.Intent", m);
			});
			RegisterClass("android.net.Uri", (self, m, a) =>
			{
				if (m == "parse") return Wrap("android.net.Uri", a[0] as string);
				if (m == "toString" && self != null) return self.value;
				throw NoMember("android.net.Uri", m);
			});
		}

		public static AndroidJavaException NoMember(string className, string member)
		{
			return new AndroidJavaException("java.lang.NoSuchMethodError: no method or field '" + member + "' in class L" + className.Replace('.', '/') + ";");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
			Bind(className);
		}

		protected override AndroidJavaObject Self { get { return null; } }
	}

	/// <summary>A C# object standing for a Java interface; Java calls reach its methods by name.</summary>
	public class AndroidJavaProxy
	{
		public readonly string javaInterfaceName;

		public AndroidJavaProxy(string javaInterface) { javaInterfaceName = javaInterface; }

		/// <summary>Calls the C# method of that name taking these arguments (what a Java call on the proxy does).</summary>
		public virtual AndroidJavaObject Invoke(string methodName, object[] args)
		{
			foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (m.Name != methodName || m.GetParameters().Length != args.Length) continue;
				object r = m.Invoke(this, args);
				return r as AndroidJavaObject;
			}
			throw AndroidJavaObject.NoMember(javaInterfaceName, methodName);
		}
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr CreateJavaProxy(AndroidJavaProxy proxy) { return AndroidJNI.NewRef(proxy); }
	}

	/// <summary>Raw JNI. References are handles to stand-in objects; a class not on the phone gives IntPtr.Zero,
	/// and calls through a zero class or method answer the type's default.</summary>
	public static class AndroidJNI
	{
		private class MethodRef { public string cls, name, sig; }

		private static readonly Dictionary<long, object> s_Refs = new Dictionary<long, object>();
		private static long s_Next;

		internal static IntPtr NewRef(object o)
		{
			if (o == null) return IntPtr.Zero;
			long h = ++s_Next;
			s_Refs[h] = o;
			return new IntPtr(h);
		}

		/// <summary>Stand-in only: the object behind a reference (a string, AndroidJavaObject, AndroidJavaProxy ...).</summary>
		internal static object GetObject(IntPtr r)
		{
			object o;
			return r != IntPtr.Zero && s_Refs.TryGetValue(r.ToInt64(), out o) ? o : null;
		}

		public static int AttachCurrentThread() { return 0; }

		public static IntPtr FindClass(string name)
		{
			string cls = name.Replace('/', '.');
			return AndroidJavaObject.FindHandler(cls) != null ? NewRef(cls) : IntPtr.Zero;
		}

		public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { return MethodID(clazz, name, sig); }
		public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) { return MethodID(clazz, name, sig); }

		private static IntPtr MethodID(IntPtr clazz, string name, string sig)
		{
			string cls = GetObject(clazz) as string;
			return cls == null ? IntPtr.Zero : NewRef(new MethodRef { cls = cls, name = name, sig = sig });
		}

		public static IntPtr NewStringUTF(string bytes) { return NewRef(bytes); }

		public static void DeleteLocalRef(IntPtr obj)
		{
			if (obj != IntPtr.Zero) s_Refs.Remove(obj.ToInt64());
		}

		public static IntPtr NewGlobalRef(IntPtr obj) { return NewRef(GetObject(obj)); }
		public static void DeleteGlobalRef(IntPtr obj) { DeleteLocalRef(obj); }

		// The call reaches the registered handler; a missing class or method answers null (the default).
		private static object Call(IntPtr target, IntPtr methodID, jvalue[] args, bool isStatic)
		{
			var m = GetObject(methodID) as MethodRef;
			if (m == null) return null;
			var handler = AndroidJavaObject.FindHandler(m.cls);
			if (handler == null) return null;
			AndroidJavaObject self = isStatic ? null : GetObject(target) as AndroidJavaObject;
			try { return handler(self, m.name, Arguments(m.sig, args)); }
			catch (AndroidJavaException e) { Debug.LogWarning(e.Message); return null; }
		}

		// jvalue arguments read by the parameter types of a JNI signature such as "(ILjava/lang/String;)Z".
		private static object[] Arguments(string sig, jvalue[] args)
		{
			var list = new List<object>();
			int n = 0;
			for (int p = sig.IndexOf('(') + 1; p > 0 && p < sig.Length && sig[p] != ')'; p++)
			{
				if (args == null || n >= args.Length) break;
				jvalue v = args[n++];
				char t = sig[p];
				bool array = false;
				while (t == '[') { array = true; t = sig[++p]; }
				if (t == 'L') p = sig.IndexOf(';', p);
				if (array || t == 'L') list.Add(GetObject(v.l));
				else if (t == 'Z') list.Add(v.z);
				else if (t == 'B') list.Add(v.b);
				else if (t == 'C') list.Add(v.c);
				else if (t == 'S') list.Add(v.s);
				else if (t == 'I') list.Add(v.i);
				else if (t == 'J') list.Add(v.j);
				else if (t == 'F') list.Add(v.f);
				else if (t == 'D') list.Add(v.d);
			}
			return list.ToArray();
		}

		private static T As<T>(object v) { return AndroidJavaObject.Convert<T>(v); }
		private static IntPtr AsRef(object v) { return v is IntPtr ? (IntPtr)v : NewRef(v); }

		public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { Call(clazz, methodID, args, true); }
		public static bool CallStaticBooleanMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { return As<bool>(Call(clazz, methodID, args, true)); }
		public static sbyte CallStaticByteMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { return As<sbyte>(Call(clazz, methodID, args, true)); }
		public static char CallStaticCharMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { return As<char>(Call(clazz, methodID, args, true)); }
		public static short CallStaticShortMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { return As<short>(Call(clazz, methodID, args, true)); }
		public static int CallStaticIntMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { return As<int>(Call(clazz, methodID, args, true)); }
		public static long CallStaticLongMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { return As<long>(Call(clazz, methodID, args, true)); }
		public static float CallStaticFloatMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { return As<float>(Call(clazz, methodID, args, true)); }
		public static double CallStaticDoubleMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { return As<double>(Call(clazz, methodID, args, true)); }
		public static string CallStaticStringMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { return As<string>(Call(clazz, methodID, args, true)); }
		public static IntPtr CallStaticObjectMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { return AsRef(Call(clazz, methodID, args, true)); }

		public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { Call(obj, methodID, args, false); }
		public static bool CallBooleanMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return As<bool>(Call(obj, methodID, args, false)); }
		public static sbyte CallByteMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return As<sbyte>(Call(obj, methodID, args, false)); }
		public static char CallCharMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return As<char>(Call(obj, methodID, args, false)); }
		public static short CallShortMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return As<short>(Call(obj, methodID, args, false)); }
		public static int CallIntMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return As<int>(Call(obj, methodID, args, false)); }
		public static long CallLongMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return As<long>(Call(obj, methodID, args, false)); }
		public static float CallFloatMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return As<float>(Call(obj, methodID, args, false)); }
		public static double CallDoubleMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return As<double>(Call(obj, methodID, args, false)); }
		public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return As<string>(Call(obj, methodID, args, false)); }
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return AsRef(Call(obj, methodID, args, false)); }
	}
}
