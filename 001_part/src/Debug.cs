/*
 * Wraps UnityEngine.Debug so that messages get the elapsed game time and, in ANDROID or IOS mode,
 * the calling class and method read from the stack trace. Every method carries
 * Conditional("VERBOSE"), so the compiler drops its call sites, and the evaluation of their
 * arguments, unless that symbol is defined where the call is compiled. Mode has to be set before
 * logging for the caller prefix to appear; in the other modes that prefix is an empty string.
 */
using System;
using System.Diagnostics;

using UnityEngine;

public static class Debug
{
	#region ENUM
	public enum MODE
	{
		NONE = 0,
		ANDROID = 1,
		IOS = 2,
		WEBGL = 3,
	}
	#endregion //ENUM

	#region VARIABLE
	/// <summary>
	/// Only ANDROID and IOS make CurrentClass walk the stack; NONE and WEBGL give an empty prefix.
	/// </summary>
	public static Debug.MODE Mode = Debug.MODE.NONE;
	public static string Platform = string.Empty;

	public static string TAG = "";
	#endregion //VARIABLE

	#region PROPERTY
	/// <summary>
	/// Yields "Class.Method() : " for the code that called a logging method here, or "" when Mode
	/// skips the lookup.
	/// </summary>
	public static string CurrentClass
	{
		get
		{
			string result = "";

			if ((Debug.Mode == Debug.MODE.ANDROID) ||
			    (Debug.Mode == Debug.MODE.IOS))
			{
				StackTrace st = new StackTrace();
				// Frame 0 is this getter, 1 the logging method and 2 its caller; Min falls back to
				// the last frame on a shallower stack, so frame is below zero only when there are
				// no frames.
				int frame = Mathf.Min(st.FrameCount - 1, 2);
				
				if (frame < 0)
				{
					return "{NoClass}";
				}
				
				System.Reflection.MethodBase method = st.GetFrame(frame).GetMethod();
				
				string callerClass = method.ReflectedType.Name;
				
				// A "<" marks a compiler-generated nested type such as an iterator or closure,
				// e.g. "Player+<Load>d__3" becomes "Player.Load" after "+<" turns into "." and
				// everything from ">" is cut, giving "Player.Load() : ".
				if (callerClass.Contains("<"))
				{
					//compiler generated class method, search for original caller
					callerClass = method.ReflectedType.FullName;
					callerClass = callerClass.Replace("+<", ".");
					callerClass = callerClass.Remove(callerClass.IndexOf('>'));
					
					result = callerClass + "() : ";
				}
				else
				{
					result = callerClass + "." + method.Name + "() : ";
				}
			}
			
			return result;
		}
	}
	#endregion //PROPERTY

	#region FUNCTION
	[Conditional("VERBOSE")]
	public static void Log(string Msg)
	{
		// "{0:0.00}" prints Time.time to two decimals, e.g. "[12.35] Player.Update() : msg".
		UnityEngine.Debug.Log(String.Format("[{0:0.00}] {1} {2}", Time.time, Debug.CurrentClass, Msg));
	}

	[Conditional("VERBOSE")]
	public static void Log(string Msg, UnityEngine.Object _context)
	{
		UnityEngine.Debug.Log(String.Format("[{0:0.00}] {1} {2}", Time.time, Debug.CurrentClass, Msg), _context);
	}

	[Conditional("VERBOSE")]
	public static void Log(object obj)
	{
		UnityEngine.Debug.Log(String.Format("[{0:0.00}] {1} {2}", Time.time, Debug.CurrentClass, obj.ToString()));
	}

	[Conditional("VERBOSE")]
	public static void Log(string Format, params object[] _args)
	{
		UnityEngine.Debug.Log(String.Format("[{0:0.00}] {1} {2}", Time.time, Debug.CurrentClass, String.Format(Format, _args)));
	}

	[Conditional("VERBOSE")]
	public static void LogWarning(string Msg)
	{
		UnityEngine.Debug.LogWarning(String.Format("[{0:0.00}] {1} {2}", Time.time, Debug.CurrentClass, Msg));
	}

	[Conditional("VERBOSE")]
	public static void LogError(string Msg)
	{
		UnityEngine.Debug.LogError(String.Format("[{0:0.00}] {1} {2}", Time.time, Debug.CurrentClass, Msg));
	}

	[Conditional("VERBOSE")]
	public static void LogFormat(string Format, params object[] args)
	{
		// The prefix is built with an empty third argument, which leaves a trailing space; Format
		// is appended after it so that Unity applies args to the whole string.
		UnityEngine.Debug.LogFormat(String.Format("[{0:0.00}] {1} {2}", Time.time, Debug.CurrentClass, "") + Format, args);
	}

	[Conditional("VERBOSE")]
	public static void LogFormat(UnityEngine.Object context, string Format, params object[] args)
	{
		UnityEngine.Debug.LogFormat(context, String.Format("[{0:0.00}] {1} {2}", Time.time, Debug.CurrentClass, "") + Format, args);
	}

	[Conditional("VERBOSE")]
	public static void LogErrorFormat(string Format, params object[] args)
	{
		UnityEngine.Debug.LogErrorFormat(String.Format("[{0:0.00}] {1} {2}", Time.time, Debug.CurrentClass, "") + Format, args);
	}

	[Conditional("VERBOSE")]
	public static void LogErrorFormat(UnityEngine.Object obj, string Format, params object[] args)
	{
		UnityEngine.Debug.LogErrorFormat(obj, String.Format("[{0:0.00}] {1} {2}", Time.time, Debug.CurrentClass, "") + Format, args);
	}

	[Conditional("VERBOSE")]
	public static void LogException(System.Exception ex)
	{
		// Exceptions are passed through without the time or caller prefix.
		UnityEngine.Debug.LogException(ex);
	}

	[Conditional("VERBOSE")]
	public static void LogException(System.Exception ex, UnityEngine.Object context)
	{
		UnityEngine.Debug.LogException(ex, context);
	}

	[Conditional("VERBOSE")]
	public static void Assert(bool condition)
	{

	}

	[Conditional("VERBOSE")]
	public static void Assert(bool condition, string msg)
	{

	}

	[Conditional("VERBOSE")]
	public static void DrawLine(Vector3 a, Vector3 b, Color clr)
	{
		UnityEngine.Debug.DrawLine(a, b, clr);
	}

	[Conditional("VERBOSE")]
	public static void DrawLine(Vector3 a, Vector3 b, Color clr, float duration)
	{
		UnityEngine.Debug.DrawLine(a, b, clr, duration);
	}

	[Conditional("VERBOSE")]
	public static void LogWarning(string warning, UnityEngine.Object context)
	{
	    // This overload and the LogError one below add the caller prefix but no time stamp.
	    UnityEngine.Debug.LogWarning(string.Format("{0} {1}", 
	        Debug.CurrentClass, warning), context);
		
	}
	
	[Conditional("VERBOSE")]
	public static void LogError(string error, UnityEngine.Object context)
	{
	    UnityEngine.Debug.LogError(string.Format("{0} {1}", 
	        Debug.CurrentClass, error), context);
	}

	[Conditional("VERBOSE")]
	public static void DebugBreak()
	{
		UnityEngine.Debug.DebugBreak();
	}

	[Conditional("VERBOSE")]
	public static void Break()
	{
		UnityEngine.Debug.Break();
	}
	#endregion //FUNCTION
}
