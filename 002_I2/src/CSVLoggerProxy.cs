/*
 * A static entry point that forwards log calls at five levels (Debug, Error, Fatal, Info, Warn) to
 * a single LogWrapper supplied through Init. Each level offers plain message overloads, which can
 * also take an exception and a Unity context object, plus format overloads that pass a format
 * string and its arguments. Every method checks the stored wrapper first. Any call made before
 * Init, or after Init with null, is silently dropped instead of throwing.
 */
using System;
using UnityEngine;
public static class CSVLoggerProxy
{
	/// <summary>
	/// The one wrapper shared by every method; it stays null until Init runs.
	/// </summary>
	private static FrimaEngine.LogWrapper mLog;

	/// <summary>
	/// Can be called again to replace the wrapper, and passing null turns all forwarding off.
	/// </summary>
	public static void Init(FrimaEngine.LogWrapper aLog)
	{
		mLog = aLog;
	}

	/// <summary>
	/// The message is typed as object, so any value can be passed; turning it into text is left to
	/// the wrapper.
	/// </summary>
	public static void Debug(object aMessage)
	{
		if (mLog != null)
			mLog.Debug(aMessage);
	}

	/// <summary>
	/// The exception overload hands the exception to the wrapper alongside the message, untouched.
	/// </summary>
	public static void Debug(object aMessage, Exception aException)
	{
		if (mLog != null)
			mLog.Debug(aMessage, aException);
	}

	/// <summary>
	/// The context overload passes the Unity object through to the wrapper unchanged.
	/// </summary>
	public static void Debug(object aMessage, UnityEngine.Object aContext)
	{
		if (mLog != null)
			mLog.Debug(aMessage, aContext);
	}

	public static void Debug(object aMessage, UnityEngine.Object aContext, Exception aException)
	{
		if (mLog != null)
			mLog.Debug(aMessage, aContext, aException);
	}

	/// <summary>
	/// The one-, two- and three-argument format overloads hand their arguments over one by one, so
	/// calls with up to three arguments bind to them instead of building a params array.
	/// </summary>
	public static void DebugFormat(string aFormat, object aArg0)
	{
		if (mLog != null)
			mLog.DebugFormat(aFormat, aArg0);
	}

	/// <summary>
	/// Takes any number of arguments; a call with more than three arguments binds here.
	/// </summary>
	public static void DebugFormat(string aFormat, params object[] aArgs)
	{
		if (mLog != null)
			mLog.DebugFormat(aFormat, aArgs);
	}

	/// <summary>
	/// Formats with the given provider, which the other overloads leave to the wrapper's default.
	/// </summary>
	public static void DebugFormat(IFormatProvider aProvider, string aFormat, params object[] aArgs)
	{
		if (mLog != null)
			mLog.DebugFormat(aProvider, aFormat, aArgs);
	}

	public static void DebugFormat(string aFormat, object aArg0, object aArg1)
	{
		if (mLog != null)
			mLog.DebugFormat(aFormat, aArg0, aArg1);
	}

	public static void DebugFormat(string aFormat, object aArg0, object aArg1, object aArg2)
	{
		if (mLog != null)
			mLog.DebugFormat(aFormat, aArg0, aArg1, aArg2);
	}

	/// <summary>
	/// The Error overloads mirror the Debug set one for one and differ only in the level they
	/// reach.
	/// </summary>
	public static void Error(object aMessage)
	{
		if (mLog != null)
			mLog.Error(aMessage);
	}

	public static void Error(object aMessage, Exception aException)
	{
		if (mLog != null)
			mLog.Error(aMessage, aException);
	}

	public static void Error(object aMessage, UnityEngine.Object aContext)
	{
		if (mLog != null)
			mLog.Error(aMessage, aContext);
	}

	public static void Error(object aMessage, UnityEngine.Object aContext, Exception aException)
	{
		if (mLog != null)
			mLog.Error(aMessage, aContext, aException);
	}

	/// <summary>
	/// The error-level format variants bind their arguments the same way as DebugFormat.
	/// </summary>
	public static void ErrorFormat(string aFormat, object aArg0)
	{
		if (mLog != null)
			mLog.ErrorFormat(aFormat, aArg0);
	}

	public static void ErrorFormat(string aFormat, params object[] aArgs)
	{
		if (mLog != null)
			mLog.ErrorFormat(aFormat, aArgs);
	}

	public static void ErrorFormat(IFormatProvider aProvider, string aFormat, params object[] aArgs)
	{
		if (mLog != null)
			mLog.ErrorFormat(aProvider, aFormat, aArgs);
	}

	public static void ErrorFormat(string aFormat, object aArg0, object aArg1)
	{
		if (mLog != null)
			mLog.ErrorFormat(aFormat, aArg0, aArg1);
	}

	public static void ErrorFormat(string aFormat, object aArg0, object aArg1, object aArg2)
	{
		if (mLog != null)
			mLog.ErrorFormat(aFormat, aArg0, aArg1, aArg2);
	}

	/// <summary>
	/// The Fatal overloads repeat the same forwarding at fatal level and, like the rest, do nothing
	/// while no wrapper is set.
	/// </summary>
	public static void Fatal(object aMessage)
	{
		if (mLog != null)
			mLog.Fatal(aMessage);
	}

	public static void Fatal(object aMessage, Exception aException)
	{
		if (mLog != null)
			mLog.Fatal(aMessage, aException);
	}

	public static void Fatal(object aMessage, UnityEngine.Object aContext)
	{
		if (mLog != null)
			mLog.Fatal(aMessage, aContext);
	}

	public static void Fatal(object aMessage, UnityEngine.Object aContext, Exception aException)
	{
		if (mLog != null)
			mLog.Fatal(aMessage, aContext, aException);
	}

	/// <summary>
	/// The fatal format variants follow the same argument binding as the other format overloads.
	/// </summary>
	public static void FatalFormat(string aFormat, object aArg0)
	{
		if (mLog != null)
			mLog.FatalFormat(aFormat, aArg0);
	}

	public static void FatalFormat(string aFormat, params object[] aArgs)
	{
		if (mLog != null)
			mLog.FatalFormat(aFormat, aArgs);
	}

	public static void FatalFormat(IFormatProvider aProvider, string aFormat, params object[] aArgs)
	{
		if (mLog != null)
			mLog.FatalFormat(aProvider, aFormat, aArgs);
	}

	public static void FatalFormat(string aFormat, object aArg0, object aArg1)
	{
		if (mLog != null)
			mLog.FatalFormat(aFormat, aArg0, aArg1);
	}

	public static void FatalFormat(string aFormat, object aArg0, object aArg1, object aArg2)
	{
		if (mLog != null)
			mLog.FatalFormat(aFormat, aArg0, aArg1, aArg2);
	}

	/// <summary>
	/// The Info overloads follow the same pattern: check the wrapper, then forward the arguments
	/// unchanged.
	/// </summary>
	public static void Info(object aMessage)
	{
		if (mLog != null)
			mLog.Info(aMessage);
	}

	public static void Info(object aMessage, Exception aException)
	{
		if (mLog != null)
			mLog.Info(aMessage, aException);
	}

	public static void Info(object aMessage, UnityEngine.Object aContext)
	{
		if (mLog != null)
			mLog.Info(aMessage, aContext);
	}

	public static void Info(object aMessage, UnityEngine.Object aContext, Exception aException)
	{
		if (mLog != null)
			mLog.Info(aMessage, aContext, aException);
	}

	/// <summary>
	/// The info format variants keep the same fixed-arity, params and provider split.
	/// </summary>
	public static void InfoFormat(string aFormat, object aArg0)
	{
		if (mLog != null)
			mLog.InfoFormat(aFormat, aArg0);
	}

	public static void InfoFormat(string aFormat, params object[] aArgs)
	{
		if (mLog != null)
			mLog.InfoFormat(aFormat, aArgs);
	}

	public static void InfoFormat(IFormatProvider aProvider, string aFormat, params object[] aArgs)
	{
		if (mLog != null)
			mLog.InfoFormat(aProvider, aFormat, aArgs);
	}

	public static void InfoFormat(string aFormat, object aArg0, object aArg1)
	{
		if (mLog != null)
			mLog.InfoFormat(aFormat, aArg0, aArg1);
	}

	public static void InfoFormat(string aFormat, object aArg0, object aArg1, object aArg2)
	{
		if (mLog != null)
			mLog.InfoFormat(aFormat, aArg0, aArg1, aArg2);
	}

	/// <summary>
	/// The Warn overloads complete the set. The proxy does no level filtering of its own; every
	/// call that reaches a non-null wrapper is forwarded.
	/// </summary>
	public static void Warn(object aMessage)
	{
		if (mLog != null)
			mLog.Warn(aMessage);
	}

	public static void Warn(object aMessage, Exception aException)
	{
		if (mLog != null)
			mLog.Warn(aMessage, aException);
	}

	public static void Warn(object aMessage, UnityEngine.Object aContext)
	{
		if (mLog != null)
			mLog.Warn(aMessage, aContext);
	}

	public static void Warn(object aMessage, UnityEngine.Object aContext, Exception aException)
	{
		if (mLog != null)
			mLog.Warn(aMessage, aContext, aException);
	}

	public static void WarnFormat(string aFormat, object aArg0)
	{
		if (mLog != null)
			mLog.WarnFormat(aFormat, aArg0);
	}

	public static void WarnFormat(string aFormat, params object[] aArgs)
	{
		if (mLog != null)
			mLog.WarnFormat(aFormat, aArgs);
	}

	public static void WarnFormat(IFormatProvider aProvider, string aFormat, params object[] aArgs)
	{
		if (mLog != null)
			mLog.WarnFormat(aProvider, aFormat, aArgs);
	}

	public static void WarnFormat(string aFormat, object aArg0, object aArg1)
	{
		if (mLog != null)
			mLog.WarnFormat(aFormat, aArg0, aArg1);
	}

	public static void WarnFormat(string aFormat, object aArg0, object aArg1, object aArg2)
	{
		if (mLog != null)
			mLog.WarnFormat(aFormat, aArg0, aArg1, aArg2);
	}
}
