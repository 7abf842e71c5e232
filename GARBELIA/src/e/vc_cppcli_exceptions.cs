/*
 * Defines exception types and a shared, lock-guarded stack of shutdown handlers.
 * ModuleLoadExceptionHandlerException carries a nested exception alongside the inner one,
 * serializes it under its own key and prints both in ToString. ModuleUninitializer is a single
 * instance created by its static constructor. It invokes every pushed handler when the domain
 * unload or process exit event fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;

namespace e;

/// <summary>
/// This type is named Exception inside namespace e, so the file writes global::System.Exception to
/// reach the framework type instead of this one.
/// </summary>
[Serializable]
internal class Exception : global::System.Exception
{
    protected Exception(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public Exception(string message, global::System.Exception innerException) : base(message, innerException)
    {
    }

    public Exception(string message) : base(message)
    {
    }
}

[Serializable]
internal class ModuleLoadException : global::System.Exception
{
    public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

    protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public ModuleLoadException(string message, global::System.Exception innerException) : base(message, innerException)
    {
    }

    public ModuleLoadException(string message) : base(message)
    {
    }
}

[Serializable]
internal class ModuleLoadExceptionHandlerException : ModuleLoadException
{
    private global::System.Exception m_NestedException;

    private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

    protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        // Reads back what GetObjectData stored under "NestedException"; the two key strings must
        // stay identical, or GetValue throws on deserialization.
        NestedException = (global::System.Exception)info.GetValue("NestedException", typeof(global::System.Exception)); 
        GC.KeepAlive(this);
    }

    public ModuleLoadExceptionHandlerException(string message, global::System.Exception innerException, global::System.Exception nestedException) : base(message, innerException)
    {
        NestedException = nestedException;
    }

    public global::System.Exception NestedException
    {
        get
        {
            return m_NestedException;
        }
        set
        {
            m_NestedException = value;
        }
    }

    /// <summary>
    /// A null inner or nested exception prints as empty text. For example, message "m", no inner
    /// exception and nested X give the type name and m, an empty primary section, and X.ToString()
    /// in the nested section.
    /// </summary>
    public override string ToString()
    {
        string innerExceptionString;
        if (InnerException != null) innerExceptionString = InnerException.ToString(); else innerExceptionString = String.Empty;
        string nestedExceptionString;
        if (NestedException != null) nestedExceptionString = NestedException.ToString(); else nestedExceptionString = String.Empty;
        string result = String.Format(formatString, GetType(), Message ?? String.Empty, innerExceptionString ?? String.Empty, nestedExceptionString ?? String.Empty); GC.KeepAlive(this);
        return result;
    }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        // Adds the nested exception after the base data, so the serialization constructor can
        // restore it.
        info.AddValue("NestedException", NestedException, typeof(global::System.Exception)); GC.KeepAlive(this);
    }
}

/// <summary>
/// Derives from Stack, so handlers run newest first: after adding A and then B, the unload pass
/// calls B before A.
/// </summary>
internal class ModuleUninitializer : Stack
{
    /// <summary>
    /// Shared by AddHandler and the unload pass, so no handler is pushed while the stack is being
    /// enumerated, which would make the enumeration throw.
    /// </summary>
    private static object @lock;
    internal static ModuleUninitializer _ModuleUninitializer;

    [SecuritySafeCritical]
    internal void AddHandler(EventHandler handler)
    {
        bool gotLock = false;

        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            RuntimeHelpers.PrepareConstrainedRegions();
            // gotLock becomes true only once the monitor is held, so the finally block releases
            // only a lock this call actually entered.
            Monitor.Enter(@lock, ref gotLock);
            // Prepares the delegate ahead of time, so it can be invoked from the constrained
            // region during unload.
            RuntimeHelpers.PrepareDelegate(handler);
            Push(handler);
        }
        finally
        {
            if (gotLock)
                Monitor.Exit(@lock);
        }
    }

    [SecurityCritical]
    static ModuleUninitializer()
    {
        // The lock is created before the singleton, so it exists before any caller can reach
        // AddHandler through _ModuleUninitializer.
        @lock = new object();
        _ModuleUninitializer = new ModuleUninitializer();
    }

    [SecuritySafeCritical]
    private ModuleUninitializer()
    {
        EventHandler domainExit = SingletonDomainUnload;
        // One handler is subscribed to both DomainUnload and ProcessExit; either event drives the
        // pass over the stack.
        AppDomain.CurrentDomain.DomainUnload += domainExit;
        AppDomain.CurrentDomain.ProcessExit += domainExit;
    }

    [PrePrepareMethod]
    [SecurityCritical]
    private void SingletonDomainUnload(object source, EventArgs arguments)
    {
        bool gotLock = false;

        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            RuntimeHelpers.PrepareConstrainedRegions();
            Monitor.Enter(@lock, ref gotLock);
            foreach (EventHandler handler in this)
            {
                // An exception from one handler leaves the loop and skips the handlers after it,
                // while the finally block still releases the lock.
                handler(source, arguments);
            }
        }
        finally
        {
            if (gotLock)
                Monitor.Exit(@lock);
        }
    }
}

/// <summary>
/// Has only the serialization constructor and a parameterless one, so it carries the default
/// message.
/// </summary>
[Serializable]
internal class OpenMPWithMultipleAppdomainsException : global::System.Exception
{
    protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public OpenMPWithMultipleAppdomainsException()
    {
    }
}
