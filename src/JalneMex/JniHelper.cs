/*
 * Wraps Unity's AndroidJNI calls so a Java method can be looked up and called, with a C# type
 * choosing which typed JNI call runs. The name-based overloads resolve the class and method ID on
 * every call, run the ID-based overload, then delete the class local reference. The ID-based
 * overloads compare the requested System.Type against a fixed list of primitives and string, and
 * any other type falls back to the object variant. JniStaticMethod resolves a static method ID
 * once against a class pointer it is handed and reuses it on each Call.
 */
namespace JalneMex {
using UnityEngine;




//处理一些JNI桥接接口放心调用
public static class JniHelper
{
	public static System.IntPtr FindClass(string classname)
	{
		return AndroidJNI.FindClass(classname);
	}

	public static System.IntPtr GetMethodID(System.IntPtr classPtr,string methodName,string signature)
	{
		return AndroidJNI.GetMethodID(classPtr,methodName,signature);
	}

	public static System.IntPtr GetStaticMethodID(System.IntPtr classPtr,string methodName,string signature)
	{
		return AndroidJNI.GetStaticMethodID(classPtr,methodName,signature);
	}

	/// <summary>
	/// The signature is a JNI descriptor, for example "(I)V", and its return type must agree with
	/// type, because type alone decides which AndroidJNI call runs.
	/// </summary>
	public static object CallStaticMethod(string classname,string methodname,string signature,jvalue[] args,System.Type type)
	{
		System.IntPtr classPtr = JniHelper.FindClass(classname);
		System.IntPtr methodPtr = JniHelper.GetStaticMethodID(classPtr,methodname,signature);

		object retObj = CallStaticMethod(classPtr,methodPtr,args,type);
		// FindClass created a local reference, so it is released here; otherwise repeated calls
		// would keep piling up local references.
		AndroidJNI.DeleteLocalRef(classPtr);
		return retObj;

	}

	/// <summary>
	/// Types are matched by exact equality and non-void results come back boxed in object, while
	/// void returns null. For example, typeof(float) goes to CallStaticFloatMethod and returns a
	/// boxed float, but typeof(uint) or typeof(int?) matches nothing and reaches the object branch.
	/// </summary>
	public static object CallStaticMethod(System.IntPtr classPtr,System.IntPtr methodPtr,jvalue[] args,System.Type type)
	{
		object retObj = null;
		if(type == typeof(void))
		{
			AndroidJNI.CallStaticVoidMethod(classPtr,methodPtr,args);
		}else if(type == typeof(int)){
			retObj = AndroidJNI.CallStaticIntMethod(classPtr,methodPtr,args);
		}else if(type == typeof(float)){
			retObj = AndroidJNI.CallStaticFloatMethod(classPtr,methodPtr,args);
		}else if(type == typeof(short)){
			retObj = AndroidJNI.CallStaticShortMethod(classPtr,methodPtr,args);
		}else if(type == typeof(char)){
			retObj = AndroidJNI.CallStaticCharMethod(classPtr,methodPtr,args);
		}else if(type == typeof(long)){
			retObj = AndroidJNI.CallStaticLongMethod(classPtr,methodPtr,args);
		}else if(type == typeof(double)){
			retObj = AndroidJNI.CallStaticDoubleMethod(classPtr,methodPtr,args);
		}else if(type == typeof(byte)){
			retObj = AndroidJNI.CallStaticByteMethod(classPtr,methodPtr,args);
		}else if(type == typeof(string)){
			retObj = AndroidJNI.CallStaticStringMethod(classPtr,methodPtr,args);
		}else if(type == typeof(bool)){
			retObj = AndroidJNI.CallStaticBooleanMethod(classPtr,methodPtr,args);
		}else{
			// AndroidJNI.CallStaticObjectMethod returns an IntPtr, so every unlisted type gets
			// back a boxed raw object reference that the caller must release.
			retObj = AndroidJNI.CallStaticObjectMethod(classPtr,methodPtr,args);
		}
		
		return retObj;
	}

	/// <summary>
	/// This is the instance counterpart of the static name-based overload: objPtr is the Java
	/// object being called, and classname is used only to find the method ID.
	/// </summary>
	public static object CallMethod(System.IntPtr objPtr,string classname,string methodname,string signature,jvalue[] args,System.Type type)
	{
		System.IntPtr classPtr = JniHelper.FindClass(classname);
		System.IntPtr methodPtr = JniHelper.GetMethodID(classPtr,methodname,signature);

		object retObj = CallMethod(objPtr,methodPtr,args,type);
		AndroidJNI.DeleteLocalRef(classPtr);
		return retObj;
	}

	/// <summary>
	/// The type dispatch is the same as the static ID-based overload, but the call is made on
	/// objPtr, and unlisted types again return a boxed IntPtr reference.
	/// </summary>
	public static object CallMethod(System.IntPtr objPtr,System.IntPtr methodPtr,jvalue[] args,System.Type type)
	{
		object retObj = null;

		if(type == typeof(void))
		{
			AndroidJNI.CallVoidMethod(objPtr,methodPtr,args);
		}else if(type == typeof(int)){
			retObj = AndroidJNI.CallIntMethod(objPtr,methodPtr,args);
		}else if(type == typeof(float)){
			retObj = AndroidJNI.CallFloatMethod(objPtr,methodPtr,args);
		}else if(type == typeof(short)){
			retObj = AndroidJNI.CallShortMethod(objPtr,methodPtr,args);
		}else if(type == typeof(char)){
			retObj = AndroidJNI.CallCharMethod(objPtr,methodPtr,args);
		}else if(type == typeof(long)){
			retObj = AndroidJNI.CallLongMethod(objPtr,methodPtr,args);
		}else if(type == typeof(double)){
			retObj = AndroidJNI.CallDoubleMethod(objPtr,methodPtr,args);
		}else if(type == typeof(byte)){
			retObj = AndroidJNI.CallByteMethod(objPtr,methodPtr,args);
		}else if(type == typeof(string)){
			retObj = AndroidJNI.CallStringMethod(objPtr,methodPtr,args);
		}else if(type == typeof(bool)){
			retObj = AndroidJNI.CallBooleanMethod(objPtr,methodPtr,args);
		}else{
			retObj = AndroidJNI.CallObjectMethod(objPtr,methodPtr,args);
		}
		
		return retObj;
	}

}

/// <summary>
/// Holds one Java method's name, Method_Enum value, return type and JNI signature, all set together
/// by the constructor.
/// </summary>
internal struct JavaMethodInfo
{
	public string _methodName;
	public Method_Enum _methodEnum;
	public System.Type _type;
	public string _signature;

	public JavaMethodInfo(string mname,Method_Enum methodenum,System.Type typ,string sig)
	{
		_methodName = mname;
		_methodEnum = methodenum;
		_type = typ;
		_signature = sig;
	}
}

/// <summary>
/// The static method ID is looked up once in the constructor, so Call skips that lookup. The class
/// pointer is stored without being released, so it has to stay a valid reference for as long as
/// Call is used.
/// </summary>
public class JniStaticMethod
{
	private System.IntPtr _classPtr;
	private System.IntPtr _methodPtr;
	private System.Type _type;

	public JniStaticMethod(System.IntPtr classPtr,string methodname,string signature,System.Type type)
	{
		_methodPtr = JniHelper.GetStaticMethodID(classPtr,methodname,signature);
		_classPtr = classPtr;
		_type = type;
	}

	/// <summary>
	/// The args go straight through, and the _type given at construction picks the typed JNI call.
	/// </summary>
	public object Call(jvalue[] args)
	{
		return JniHelper.CallStaticMethod(_classPtr,_methodPtr,args,_type);
	}
}

}
