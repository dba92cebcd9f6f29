// The module start-up support that Module1.cs refers to: the load-progress states, the load
// exceptions, the unload-handler registry and the language-support state. Only what lets Module1
// compile and its managed paths run; the native start-up sequence itself is not part of this bridge.

namespace CrtImplementationDetails
{
    internal static class Progress
    {
        internal enum State
        {
            NotStarted,
            Started,
            Completed
        }
    }

    internal class ModuleLoadException : global::System.Exception
    {
        public ModuleLoadException(string message)
            : base(message)
        {
        }

        public ModuleLoadException(string message, global::System.Exception innerException)
            : base(message, innerException)
        {
        }
    }

    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        public ModuleLoadExceptionHandlerException(string message, global::System.Exception innerException, global::System.Exception nestedException)
            : base(message, innerException)
        {
            NestedException = nestedException;
        }

        /// <summary>
        /// The exception that occurred while handling the first one.
        /// </summary>
        public global::System.Exception NestedException { get; private set; }
    }

    internal class ModuleUninitializer
    {
        internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        /// <summary>
        /// Runs the handler when the application domain unloads.
        /// </summary>
        internal void AddHandler(global::System.EventHandler handler)
        {
            global::System.AppDomain.CurrentDomain.DomainUnload += handler;
        }
    }

    /// <summary>
    /// Language-support state; its first 4 bytes hold the GCHandle of the load-context message.
    /// </summary>
    internal struct LanguageSupport
    {
        public int handle;
    }

    internal class ThisModule
    {
    }
}

internal enum __enative_startup_state
{
    __uninitialized,
    __initializing,
    __initialized
}

internal partial class Module1 {
    internal static bool initializedPerProcess;
    internal static bool nativeCleanupActive;
    internal static bool initializedNative;
    internal static bool initializedNativeFromCctor;
    internal static int appDomainCount;
    internal static uint __exit_list_size;
    internal static unsafe delegate*<void>* __onexitbegin_m;
    internal static unsafe delegate*<void>* __onexitend_m;
    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    internal static __enative_startup_state __native_startup_state;
    private static object lockObject;

    internal static bool HasPerProcess() => false;
    internal static bool HasNative() => false;
    internal static void InitializeDefaultDomainCore() { }
    internal static void UninitializeDefaultDomain() { }
    internal static void FreeLockObject() { lockObject = null; }
    internal static void _app_exit_callback() { }
    internal static void _exit_callback() { }
    internal static unsafe void InitializeLanguageSupport(global::CrtImplementationDetails.LanguageSupport* support) { }
    internal static void StoreLockObject(object value) { lockObject = value; }
    internal static object GetLockObject() => lockObject;
}
