internal partial class Module1 {
    /// <summary>
    /// FixedAddressValueType keeps each static at one address for the whole process, so native code
    /// and interlocked operations can rely on a stable location.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int unloadStarted;
    /// <summary>
    /// Managed and native progress are tracked in separate fields for init and for uninit; each
    /// Reset*Progress method below puts exactly one of them back to NotStarted.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    internal static global::CrtImplementationDetails.Progress.State initProgressManaged;
    /// <summary>
    /// ResetModuleInitialized writes false here.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool moduleInitialized;
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    internal static global::CrtImplementationDetails.Progress.State uninitProgressNative;
    /// <summary>
    /// DomainUnload does no teardown at all while this holds 0. ResetUnloadHandlerEnabled writes 0
    /// back.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int unloadHandlerEnabled;
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    internal static global::CrtImplementationDetails.Progress.State uninitProgressManaged;
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    internal static global::CrtImplementationDetails.Progress.State initProgressNative;
    /// <summary>
    /// Capacity of the app-domain exit list, counted in entries. _initatexit_app_domain sets it to
    /// 32 when it allocates a 128-byte block.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;
    /// <summary>
    /// Start of the app-domain exit list, kept in the form returned by _encode_pointer rather than
    /// as a raw address.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    /// <summary>
    /// End of the app-domain exit list, in the same encoded form as the start. It equals the start
    /// while the list holds no entries.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Raw GCHandle value for the lock object, or null when none is stored. GetLockHandle turns it
    /// back into a GCHandle; SetLockObject and AddLockReference set it to null before they store a
    /// new object.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe void* lockHandle;
    /// <summary>
    /// Outstanding references taken through AddLockReference or InitializeLock. The lock object is
    /// freed when a release brings this back to 0.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int lockCount;

    /// <summary>
    /// MethodImplOptions.Unmanaged marks each extern below as implemented in native code.
    /// PreserveSig exports the signature exactly as declared. SuppressUnmanagedCodeSecurity skips
    /// the per-call security stack walk.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _getFiberPtrId();

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(int code);

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint milliseconds);

    /// <summary>
    /// version and buildFlavor are wide-character strings, and the requested interface pointer
    /// comes back through result. The int return is an HRESULT, so a negative value means the bind
    /// failed.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CorBindToRuntimeEx(char* version, char* buildFlavor, uint flags, _GUID* clsid, _GUID* iid, void** result);

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void _cexit();

    /// <summary>
    /// Standard COM activation: a null outer means no aggregation, context picks the kind of
    /// server, and on success the interface pointer is written through result.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CoCreateInstance(_GUID* clsid, IUnknown* outer, uint context, _GUID* iid, void** result);

    /// <summary>
    /// _encode_pointer and _decode_pointer undo each other. Pointers stored through
    /// _encode_pointer, such as the exit-list bounds, have to be decoded before they are
    /// dereferenced.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encode_pointer(void* pointer);

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _decode_pointer(void* pointer);

    /// <summary>
    /// Returns the encoded form of a null pointer. An encoded slot that has never been set is
    /// therefore compared with this value, not with plain null.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encoded_null();

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* pointers);

    /// <summary>
    /// A null destination or source rectangle selects the whole surface. filter and colorKey are
    /// passed to D3DX unchanged, and the int result is its HRESULT.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int D3DXLoadSurfaceFromSurface(IDirect3DSurface9* destSurface, tagPALETTEENTRY* destPalette, tagRECT* destRect, IDirect3DSurface9* srcSurface, tagPALETTEENTRY* srcPalette, tagRECT* srcRect, uint filter, uint colorKey);

    /// <summary>
    /// srcPitch is the byte distance from one row of srcMemory to the next. For example, a
    /// 256-pixel-wide image in a 4-byte-per-pixel format has a pitch of 1024.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int D3DXLoadSurfaceFromMemory(IDirect3DSurface9* destSurface, tagPALETTEENTRY* destPalette, tagRECT* destRect, void* srcMemory, _D3DFORMAT srcFormat, uint srcPitch, tagPALETTEENTRY* srcPalette, tagRECT* srcRect, uint filter, uint colorKey);

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* pointer);

    /// <summary>
    /// shader, errorMessages and constantTable are out parameters. errorMessages can receive
    /// compiler text even when the HRESULT reports failure, so callers check it on both paths.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int D3DXCompileShader(sbyte* srcData, uint srcDataLength, _D3DXMACRO* defines, ID3DXInclude* include, sbyte* functionName, sbyte* profile, uint flags, ID3DXBuffer** shader, ID3DXBuffer** errorMessages, ID3DXConstantTable** constantTable);

    /// <summary>
    /// With multiByteLength set to 0, the call writes nothing and returns the buffer size required.
    /// A wideLength of -1 converts up to and including the terminating null.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int WideCharToMultiByte(uint codePage, uint flags, char* wideText, int wideLength, sbyte* multiByteText, int multiByteLength, sbyte* defaultChar, int* usedDefaultChar);

    /// <summary>
    /// Native allocation that pairs with delete. The proxy and include objects freed in
    /// DeleteDeviceProxy and DeleteShaderInclude are expected to come from here.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(uint size);

    /// <summary>
    /// srcData and srcDataSize describe an entire image file held in memory, not raw pixels. The
    /// created texture is written through texture, and srcInfo, when not null, receives the file's
    /// dimensions and format.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int D3DXCreateTextureFromFileInMemoryEx(IDirect3DDevice9* device, void* srcData, uint srcDataSize, uint width, uint height, uint mipLevels, uint usage, _D3DFORMAT format, _D3DPOOL pool, uint filter, uint mipFilter, uint colorKey, _D3DXIMAGE_INFO* srcInfo, tagPALETTEENTRY* palette, IDirect3DTexture9** texture);

    /// <summary>
    /// sdkVersion must match the runtime's expected value; otherwise the call returns null rather
    /// than an interface pointer.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe IDirect3D9* Direct3DCreate9(uint sdkVersion);

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern ulong ReadCPUTicks();

    /// <summary>
    /// wParam and lParam are declared here as 32-bit values, in line with the 32-bit handle and
    /// offset layout used throughout this class.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DefWindowProcW(HWND__* window, uint message, uint wParam, int lParam);

    /// <summary>
    /// The point is passed by value and is taken in screen coordinates, as produced by GetCursorPos
    /// or ClientToScreen.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe HWND__* WindowFromPoint(tagPOINT point);

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetCursorPos(tagPOINT* point);

    /// <summary>
    /// The point is converted in place. For example, client point (10, 20) in a window whose client
    /// origin sits at screen (100, 200) becomes (110, 220).
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ClientToScreen(HWND__* window, tagPOINT* point);

    /// <summary>
    /// The returned rectangle always has left and top at 0, so right and bottom give the client
    /// width and height.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetClientRect(HWND__* window, tagRECT* rect);

    /// <summary>
    /// Passing a null moduleName returns the handle of the process's executable module.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe HINSTANCE__* GetModuleHandleW(char* moduleName);

    /// <summary>
    /// instance is the module handle of the caller, for example one obtained from GetModuleHandleW,
    /// and outer is normally null.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DirectInput8Create(HINSTANCE__* instance, uint version, _GUID* iid, void** result, IUnknown* outer);

    /// <summary>
    /// These four predicates only read the native reason fields and have no side effects.
    /// uint.MaxValue is the value meaning no reason is set.
    /// </summary>
    internal static bool IsInDllMain() => __native_dllmain_reason != uint.MaxValue;
    internal static bool IsInProcessAttach() => __native_dllmain_reason == 1u;
    internal static bool IsInProcessDetach() => __native_dllmain_reason == 0u;
    internal static bool IsInVcclrit() => __native_vcclrit_reason != uint.MaxValue;
    /// <summary>
    /// Managed code is allowed outside DllMain, or inside it when the vcclrit reason is set.
    /// Otherwise it is refused during process attach (reason 1) and detach (reason 0).
    /// uint.MaxValue marks "not inside".
    /// </summary>
    internal static bool IsSafeForManagedCode() {
        if (!IsInDllMain()) {
            return true;
        }
        if (IsInVcclrit()) {
            return true;
        }
        // This is reached only inside DllMain with no vcclrit reason. A reason of 2 or 3 lets
        // managed code run, while 0 or 1 refuses it.
        return !IsInProcessAttach() && !IsInProcessDetach();
    }
    /// <summary>
    /// Always throws. nestedException is null when cleanup failed with a thrown object that is not
    /// an Exception.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(global::System.Exception innerException, global::System.Exception nestedException) {
        throw new global::CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }
    /// <summary>
    /// Never returns normally. The message becomes the text of the ModuleLoadException.
    /// </summary>
    internal static void ThrowModuleLoadException(string errorMessage) {
        throw new global::CrtImplementationDetails.ModuleLoadException(errorMessage);
    }
    internal static void ThrowModuleLoadException(string errorMessage, global::System.Exception innerException) {
        throw new global::CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }
    /// <summary>
    /// Uses the same uninitializer list as RegisterUnloadHandler. Handlers added here are invoked
    /// through ModuleUninitializer, not directly by this class.
    /// </summary>
    internal static void RegisterModuleUninitializer(global::System.EventHandler handler) {
        global::CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }
    /// <summary>
    /// This returns 0 and only keeps an arbitrary value alive; it is used as a callback whose
    /// result is ignored.
    /// </summary>
    internal static unsafe int KeepAliveCallback(void* cookie) {
        global::System.GC.KeepAlive(int.MaxValue);
        return 0;
    }
    /// <summary>
    /// Initialization is needed when HasPerProcess() holds and initializedPerProcess is clear, or
    /// when HasNative() holds, initializedNative is clear and the native startup state is still
    /// uninitialized.
    /// </summary>
    internal static bool NeedsInitialization() {
        // For example, if per-process setup has run but initializedNative is false and the native
        // startup state is still __uninitialized, the second clause alone makes this true.
        return (HasPerProcess() && !initializedPerProcess) || (HasNative() && !initializedNative && __native_startup_state == __enative_startup_state.__uninitialized);
    }
    internal static bool IsNativeCleanupActive() {
        return nativeCleanupActive;
    }
    /// <summary>
    /// Each Reset* method writes one field with a plain store. Unlike the Interlocked.Exchange on
    /// unloadStarted in DomainUnload, none of them is atomic against other threads.
    /// </summary>
    internal static void ResetUnloadHandlerEnabled() {
        unloadHandlerEnabled = 0;
    }
    internal static void ResetUnloadStarted() {
        unloadStarted = 0;
    }
    internal static void ResetModuleInitialized() {
        moduleInitialized = false;
    }
    internal static void ResetManagedUninitProgress() {
        uninitProgressManaged = global::CrtImplementationDetails.Progress.State.NotStarted;
    }
    internal static void ResetNativeUninitProgress() {
        uninitProgressNative = global::CrtImplementationDetails.Progress.State.NotStarted;
    }
    internal static void ResetNativeInitProgress() {
        initProgressNative = global::CrtImplementationDetails.Progress.State.NotStarted;
    }
    internal static void ResetManagedInitProgress() {
        initProgressManaged = global::CrtImplementationDetails.Progress.State.NotStarted;
    }
    /// <summary>
    /// The message is set before the core work begins. If InitializeDefaultDomainCore throws,
    /// LoadModule reports this default-appdomain text rather than an earlier stage's message.
    /// </summary>
    internal static unsafe void InitializeDefaultDomain(global::CrtImplementationDetails.LanguageSupport* support) {
        SetContextMessage((MessageHandleSlot*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultDomainCore();
    }
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void RegisterUnloadHandler(global::CrtImplementationDetails.LanguageSupport* support) {
        // Registering DomainUnload does not arm it; the handler still returns immediately until
        // unloadHandlerEnabled becomes nonzero.
        SetContextMessage((MessageHandleSlot*)support, "The C++ module failed to load during registration for the unload events.\n");
        global::CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(new global::System.EventHandler(DomainUnload));
    }
    /// <summary>
    /// Has the same effect as the direct _app_exit_callback call in DomainUnload.
    /// CleanupOnLoadFailure goes through this wrapper.
    /// </summary>
    internal static void InvokeAppExitCallback() {
        _app_exit_callback();
    }
    /// <summary>
    /// The order matters: the exit callback runs first, and only when initializedNativeFromCctor is
    /// set does _cexit run and the native startup state go back to uninitialized. This allows a
    /// later NeedsInitialization to start native init again.
    /// </summary>
    internal static unsafe int NativeExitCallback(void* cookie) {
        _exit_callback();
        // Cleared without any condition, so NeedsInitialization turns true again whenever
        // HasPerProcess holds.
        initializedPerProcess = false;
        if (initializedNativeFromCctor) {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            initializedNativeFromCctor = false;
        }
        // Cleared on both paths. When native init did not come from the cctor, the startup state
        // is left alone, so the native clause of NeedsInitialization becomes true again only if
        // that state is already __uninitialized.
        initializedNative = false;
        return 0;
    }
    /// <summary>
    /// ReliabilityContract and PrePrepareMethod let the runtime prepare this handler ahead of time,
    /// so it can run during unload without first needing JIT work.
    /// </summary>
    [global::System.Runtime.ConstrainedExecution.ReliabilityContract(global::System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, global::System.Runtime.ConstrainedExecution.Cer.Success)]
    [global::System.Runtime.ConstrainedExecution.PrePrepareMethod]
    internal static void DomainUnload(object source, global::System.EventArgs arguments) {
        // Interlocked.Exchange lets only the first unload notification do the teardown; repeated
        // or concurrent events see 1 and return. Nothing at all happens while unloadHandlerEnabled
        // is 0.
        if (unloadHandlerEnabled != 0 && global::System.Threading.Interlocked.Exchange(ref unloadStarted, 1) == 0) {
            // appDomainCount counts loaded instances. Only the caller that brings it to 0 runs
            // UninitializeDefaultDomain, so the shared teardown happens once, after the last one.
            bool lastDomain = global::System.Threading.Interlocked.Decrement(ref appDomainCount) == 0;
            // Runs before the possible shared teardown, so the exit work for this instance always
            // comes ahead of UninitializeDefaultDomain. With appDomainCount at 2, this call leaves
            // it at 1 and skips the teardown.
            _app_exit_callback();
            if (lastDomain) {
                UninitializeDefaultDomain();
            }
        }
    }
    [global::System.Diagnostics.DebuggerStepThrough]
    [global::System.Runtime.ConstrainedExecution.ReliabilityContract(global::System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, global::System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static unsafe void CleanupOnLoadFailure(global::CrtImplementationDetails.LanguageSupport* support, global::System.Exception innerException) {
        // Failures during cleanup are wrapped together with the original load exception so that
        // the first cause is not lost.
        try {
            bool lastDomain = global::System.Threading.Interlocked.Decrement(ref appDomainCount) == 0;
            InvokeAppExitCallback();
            if (lastDomain) {
                UninitializeDefaultDomain();
            }
        }
        catch (global::System.Exception nestedException) {
            // Because this always throws, a failure during cleanup leaves LoadModule directly from
            // here, and the ModuleLoadException built in LoadModule's catch is never created.
            ThrowNestedModuleLoadException(innerException, nestedException);
        }
        catch {
            // This catch receives thrown objects that do not derive from Exception. Having no
            // object to pass on, it records null as the nested cause.
            ThrowNestedModuleLoadException(innerException, null);
        }
    }
    [global::System.Runtime.ConstrainedExecution.ReliabilityContract(global::System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, global::System.Runtime.ConstrainedExecution.Cer.Success)]
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void LoadModule(global::CrtImplementationDetails.LanguageSupport* support) {
        // Stays false if the exception arrives before the increment's finally block completes; the
        // catch blocks then skip cleanup, so the count is never decremented without having been
        // raised.
        bool counted = false;
        // The increment sits in a finally block of a constrained region so that it cannot be
        // interrupted by a thread abort. counted then tells the catch blocks exactly whether
        // appDomainCount must be undone.
        global::System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try {
            SetContextMessage((MessageHandleSlot*)support, "The C++ module failed to load.\n");
            global::System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try {
            }
            finally {
                global::System.Threading.Interlocked.Increment(ref appDomainCount);
                counted = true;
            }
            // If InitializeLanguageSupport throws, the message most recently set through
            // SetContextMessage becomes the text of the ModuleLoadException. This is why each stage
            // sets its message before it does any work.
            InitializeLanguageSupport(support);
        }
        catch (global::System.Exception exception) {
            if (counted) {
                CleanupOnLoadFailure(support, exception);
            }
            // Reached only when cleanup returned normally. For example, if InitializeDefaultDomain
            // was the last stage to set a message before the failure, the exception text is that
            // method's default-appdomain message.
            throw new global::CrtImplementationDetails.ModuleLoadException(GetContextMessage((MessageHandleSlot*)support), exception);
        }
        catch {
            if (counted) {
                CleanupOnLoadFailure(support, null);
            }
            // Same as the typed catch above, except that no inner exception is attached.
            throw new global::CrtImplementationDetails.ModuleLoadException(GetContextMessage((MessageHandleSlot*)support), null);
        }
    }
    /// <summary>
    /// Must run before LoadModule, because SetContextMessage and GetContextMessage read the handle
    /// allocated here. DestroyLanguageSupport releases it.
    /// </summary>
    internal static unsafe global::CrtImplementationDetails.LanguageSupport* CreateLanguageSupport(global::CrtImplementationDetails.LanguageSupport* support) {
        AllocateContextHandle((MessageHandleSlot*)support);
        return support;
    }
    /// <summary>
    /// After this call the slot holds 0, and no further context message can be set or read through
    /// it.
    /// </summary>
    internal static unsafe void DestroyLanguageSupport(global::CrtImplementationDetails.LanguageSupport* support) {
        FreeContextHandle((MessageHandleSlot*)support);
    }
    /// <summary>
    /// The context holds a GCHandle allocated with no target, and its value is stored in the first
    /// 4 bytes of the state. SetContextMessage later swaps the target without allocating again.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe MessageHandleSlot* AllocateContextHandle(MessageHandleSlot* state) {
        // Allocates a normal (strong) handle with no target yet. The explicit cast to IntPtr
        // yields the handle value that is stored as an int.
        global::System.IntPtr handle = (global::System.IntPtr)global::System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(int*)state = handle.ToInt32();
        return state;
    }
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeContextHandle(MessageHandleSlot* state) {
        // The stored int is turned back into a handle and freed. A second call would find 0 in the
        // slot, and converting a zero IntPtr to a GCHandle throws InvalidOperationException.
        global::System.Runtime.InteropServices.GCHandle handle = (global::System.Runtime.InteropServices.GCHandle)new global::System.IntPtr(*(int*)state);
        handle.Free();
        *(int*)state = 0;
    }
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe MessageHandleSlot* SetContextMessage(MessageHandleSlot* state, string message) {
        global::System.Runtime.InteropServices.GCHandle handle = (global::System.Runtime.InteropServices.GCHandle)new global::System.IntPtr(*(int*)state);
        // Replacing the target reuses the same handle. The previous message string is no longer
        // reachable through it.
        handle.Target = message;
        return state;
    }
    internal static unsafe string GetContextMessage(MessageHandleSlot* state) {
        global::System.Runtime.InteropServices.GCHandle handle = (global::System.Runtime.InteropServices.GCHandle)new global::System.IntPtr(*(int*)state);
        // Returns null if no message has been set since AllocateContextHandle, because the handle
        // was created with a null target.
        return (string)handle.Target;
    }
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe global::System.ValueType GetLockHandle() {
        // The GCHandle is boxed as a ValueType, so callers unbox it to GCHandle. A null return
        // means no lock handle is stored.
        if (lockHandle != null) {
            return global::System.Runtime.InteropServices.GCHandle.FromIntPtr(new global::System.IntPtr(lockHandle));
        }
        return null;
    }
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void SetLockObject(object value) {
        // lockHandle is cleared before StoreLockObject is called with the new object.
        lockHandle = null;
        StoreLockObject(value);
    }
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static bool IsLockInitialized() {
        // Relies on GetLockObject returning null when no lock object is held; AddLockReference and
        // the Try* methods depend on this test.
        return GetLockObject() != null;
    }
    /// <summary>
    /// The first reference creates the lock object and resets the count to 0 before incrementing,
    /// so after the first call lockCount is 1.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void AddLockReference() {
        if (!IsLockInitialized()) {
            object value = new object();
            lockHandle = null;
            StoreLockObject(value);
            // Restarting at 0 and then incrementing makes the count 1 after the first call, 2
            // after a second call, and so on.
            lockCount = 0;
        }
        lockCount++;
    }
    /// <summary>
    /// When the count drops to 0, FreeLockObject() runs. The calls must be paired with
    /// AddLockReference, or the count goes negative and FreeLockObject() is never reached.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static void ReleaseLockReference() {
        lockCount--;
        if (lockCount == 0) {
            FreeLockObject();
        }
    }
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static void EnterLock() {
        // Monitor.Enter throws ArgumentNullException if GetLockObject returns null, so this needs
        // a prior InitializeLock.
        global::System.Threading.Monitor.Enter(GetLockObject());
    }
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static void ExitLock() {
        // Monitor.Exit throws SynchronizationLockException unless the calling thread holds the
        // monitor.
        global::System.Threading.Monitor.Exit(GetLockObject());
    }
    /// <summary>
    /// This enters the monitor only if the lock exists; otherwise it returns false without
    /// blocking.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static bool TryEnterLock() {
        bool result = false;
        if (IsLockInitialized()) {
            // When the lock exists, Monitor.Enter still blocks until any other holder releases it.
            global::System.Threading.Monitor.Enter(GetLockObject());
            result = true;
        }
        return result;
    }
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static bool TryExitLock() {
        bool result = false;
        if (IsLockInitialized()) {
            // As in ExitLock, the calling thread must own the monitor, or Monitor.Exit throws.
            global::System.Threading.Monitor.Exit(GetLockObject());
            result = true;
        }
        return result;
    }
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static bool InitializeLock() {
        // Always adds a reference first. The return value reports whether a lock object is held
        // afterwards, and the _initatexit methods test it.
        AddLockReference();
        return IsLockInitialized();
    }
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static void ReleaseLock() {
        // Performs the same decrement and release as ReleaseLockReference. Each successful
        // InitializeLock takes one reference that a call here or there gives back.
        lockCount--;
        if (lockCount == 0) {
            FreeLockObject();
        }
    }
    /// <summary>
    /// 128 bytes holds 32 four-byte encoded function pointers, which is why the capacity is set to
    /// 32. The begin and end pointers start out equal, meaning an empty list. This returns 0 if the
    /// lock could not be set up.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe int _initatexit_m() {
        int result = 0;
        if (InitializeLock()) {
            global::System.IntPtr memory = global::System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
            // The block comes from AllocHGlobal, and only its encoded address is kept in
            // __onexitbegin_m.
            __onexitbegin_m = (delegate*<void>*)_encode_pointer(memory.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32u;
            result = 1;
        }
        return result;
    }
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain() {
        // Returns 1 in every case. When InitializeLock reports no lock, the app-domain list fields
        // keep whatever values they held before.
        if (InitializeLock()) {
            global::System.IntPtr memory = global::System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(memory.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static global::System.ModuleHandle GetThisModuleHandle() {
        // typeof(ThisModule).Module is the module containing this class, so the tokens in
        // ResolveMethodPointer are looked up in this module's metadata.
        return typeof(global::CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }
    /// <summary>
    /// The "pointer" passed in is really a metadata token of this module. It is resolved to a
    /// method handle, and that handle's entry point is returned.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken) {
        global::System.ModuleHandle module = GetThisModuleHandle();
        // The pointer bits are reinterpreted as an int token. A token is only meaningful within
        // this module's metadata.
        global::System.RuntimeMethodHandle method = module.ResolveMethodHandle((int)(void*)methodToken);
        // GetFunctionPointer gives the method's callable entry point, which is cast back to the
        // same function-pointer type as the input.
        global::System.IntPtr pointer = method.GetFunctionPointer();
        return (delegate*<void*>)pointer.ToPointer();
    }

    /// <summary>
    /// A half-precision float is copied as its raw 16 bits, without conversion.
    /// </summary>
    internal static unsafe D3DXFLOAT16* AssignFloat16(D3DXFLOAT16* target, D3DXFLOAT16* source) {
        *(ushort*)target = *(ushort*)source;
        // Returning target lets the result be used the way an assignment expression would be.
        return target;
    }

    /// <summary>
    /// A copy allocates a new handle to the same target instead of sharing the source handle, so
    /// each copy must be freed on its own without affecting the other.
    /// </summary>
    internal static unsafe CallbackHandleSlot* AssignCallbackHandle(CallbackHandleSlot* target, CallbackHandleSlot* source) {
        global::System.Runtime.InteropServices.GCHandle sourceHandle = (global::System.Runtime.InteropServices.GCHandle)new global::System.IntPtr(*(int*)source);
        // If the source handle's target is null, the new handle also has a null target; the copy
        // never fails merely because the target is null.
        global::System.IntPtr copy = (global::System.IntPtr)global::System.Runtime.InteropServices.GCHandle.Alloc(sourceHandle.Target);
        *(int*)target = copy.ToInt32();
        return target;
    }

    /// <summary>
    /// Returns the negative failure HRESULT without writing *ppvObj, so whatever the caller put
    /// there stays unchanged.
    /// </summary>
    internal static unsafe int ProxyQueryInterface(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _GUID* riid, void** ppvObj) {
        return -2147467263;
    }

    /// <summary>
    /// AddRef and Release always return 0 and keep no count; the proxy's lifetime is ended only
    /// through DeleteDeviceProxy.
    /// </summary>
    internal static unsafe uint ProxyAddRef(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy) {
        return 0u;
    }

    internal static unsafe uint ProxyRelease(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy) {
        return 0u;
    }

    /// <summary>
    /// Like most of the members below, this reports the same fixed negative HRESULT and touches
    /// none of its arguments.
    /// </summary>
    internal static unsafe int ProxyTestCooperativeLevel(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy) {
        return -2147467263;
    }

    /// <summary>
    /// This returns the same 32-bit pattern as the "not implemented" HRESULT used elsewhere,
    /// reinterpreted as an unsigned value because the signature returns a uint.
    /// </summary>
    internal static unsafe uint ProxyGetAvailableTextureMem(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy) {
        return 2147500033u;
    }

    internal static unsafe int ProxyEvictManagedResources(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetDirect3D(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3D9** ppD3D9) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetDeviceCaps(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DCAPS9* pCaps) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetDisplayMode(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint iSwapChain, _D3DDISPLAYMODE* pMode) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetCreationParameters(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DDEVICE_CREATION_PARAMETERS* pParameters) {
        return -2147467263;
    }

    internal static unsafe int ProxySetCursorProperties(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint XHotSpot, uint YHotSpot, IDirect3DSurface9* pCursorBitmap) {
        return -2147467263;
    }

    /// <summary>
    /// This is a no-op, like the gamma-ramp calls below. Calls that report state return fixed
    /// values (0 or 0f) instead of a failure code.
    /// </summary>
    internal static unsafe void ProxySetCursorPosition(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, int X, int Y, uint Flags) {
    }

    /// <summary>
    /// Callers read the 0 as "the cursor was not previously shown".
    /// </summary>
    internal static unsafe int ProxyShowCursor(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, int bShow) {
        return 0;
    }

    internal static unsafe int ProxyCreateAdditionalSwapChain(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DPRESENT_PARAMETERS_* pPresentationParameters, IDirect3DSwapChain9** pSwapChain) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetSwapChain(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint iSwapChain, IDirect3DSwapChain9** pSwapChain) {
        return -2147467263;
    }

    /// <summary>
    /// With a reported count of 0, every iSwapChain index passed to the other members is out of
    /// range.
    /// </summary>
    internal static unsafe uint ProxyGetNumberOfSwapChains(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy) {
        return 0u;
    }

    internal static unsafe int ProxyReset(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DPRESENT_PARAMETERS_* pPresentationParameters) {
        return -2147467263;
    }

    /// <summary>
    /// Present fails, so no frame is ever shown through the proxy.
    /// </summary>
    internal static unsafe int ProxyPresent(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, tagRECT* pSourceRect, tagRECT* pDestRect, HWND__* hDestWindowOverride, _RGNDATA* pDirtyRegion) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetBackBuffer(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint iSwapChain, uint iBackBuffer, _D3DBACKBUFFER_TYPE Type, IDirect3DSurface9** ppBackBuffer) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetRasterStatus(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint iSwapChain, _D3DRASTER_STATUS* pRasterStatus) {
        return -2147467263;
    }

    internal static unsafe int ProxySetDialogBoxMode(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, int bEnableDialogs) {
        return -2147467263;
    }

    internal static unsafe void ProxySetGammaRamp(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint iSwapChain, uint Flags, _D3DGAMMARAMP* pRamp) {
    }

    /// <summary>
    /// *pRamp is never written, so after this call the caller's buffer holds whatever it held
    /// before.
    /// </summary>
    internal static unsafe void ProxyGetGammaRamp(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint iSwapChain, _D3DGAMMARAMP* pRamp) {
    }

    /// <summary>
    /// The creation members below fail without writing their out pointers. Callers must not release
    /// ppTexture or similar outputs after such a call.
    /// </summary>
    internal static unsafe int ProxyCreateTexture(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Width, uint Height, uint Levels, uint Usage, _D3DFORMAT Format, _D3DPOOL Pool, IDirect3DTexture9** ppTexture, void** pSharedHandle) {
        return -2147467263;
    }

    internal static unsafe int ProxyCreateVolumeTexture(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Width, uint Height, uint Depth, uint Levels, uint Usage, _D3DFORMAT Format, _D3DPOOL Pool, IDirect3DVolumeTexture9** ppVolumeTexture, void** pSharedHandle) {
        return -2147467263;
    }

    internal static unsafe int ProxyCreateCubeTexture(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint EdgeLength, uint Levels, uint Usage, _D3DFORMAT Format, _D3DPOOL Pool, IDirect3DCubeTexture9** ppCubeTexture, void** pSharedHandle) {
        return -2147467263;
    }

    internal static unsafe int ProxyCreateVertexBuffer(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Length, uint Usage, uint FVF, _D3DPOOL Pool, IDirect3DVertexBuffer9** ppVertexBuffer, void** pSharedHandle) {
        return -2147467263;
    }

    internal static unsafe int ProxyCreateIndexBuffer(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Length, uint Usage, _D3DFORMAT Format, _D3DPOOL Pool, IDirect3DIndexBuffer9** ppIndexBuffer, void** pSharedHandle) {
        return -2147467263;
    }

    internal static unsafe int ProxyCreateRenderTarget(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Width, uint Height, _D3DFORMAT Format, _D3DMULTISAMPLE_TYPE MultiSample, uint MultisampleQuality, int Lockable, IDirect3DSurface9** ppSurface, void** pSharedHandle) {
        return -2147467263;
    }

    internal static unsafe int ProxyCreateDepthStencilSurface(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Width, uint Height, _D3DFORMAT Format, _D3DMULTISAMPLE_TYPE MultiSample, uint MultisampleQuality, int Discard, IDirect3DSurface9** ppSurface, void** pSharedHandle) {
        return -2147467263;
    }

    internal static unsafe int ProxyUpdateSurface(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DSurface9* pSourceSurface, tagRECT* pSourceRect, IDirect3DSurface9* pDestinationSurface, tagPOINT* pDestPoint) {
        return -2147467263;
    }

    internal static unsafe int ProxyUpdateTexture(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DBaseTexture9* pSourceTexture, IDirect3DBaseTexture9* pDestinationTexture) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetRenderTargetData(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DSurface9* pRenderTarget, IDirect3DSurface9* pDestSurface) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetFrontBufferData(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint iSwapChain, IDirect3DSurface9* pDestSurface) {
        return -2147467263;
    }

    internal static unsafe int ProxyStretchRect(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DSurface9* pSourceSurface, tagRECT* pSourceRect, IDirect3DSurface9* pDestSurface, tagRECT* pDestRect, _D3DTEXTUREFILTERTYPE Filter) {
        return -2147467263;
    }

    internal static unsafe int ProxyColorFill(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DSurface9* pSurface, tagRECT* pRect, uint color) {
        return -2147467263;
    }

    internal static unsafe int ProxyCreateOffscreenPlainSurface(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Width, uint Height, _D3DFORMAT Format, _D3DPOOL Pool, IDirect3DSurface9** ppSurface, void** pSharedHandle) {
        return -2147467263;
    }

    internal static unsafe int ProxySetRenderTarget(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint RenderTargetIndex, IDirect3DSurface9* pRenderTarget) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetRenderTarget(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint RenderTargetIndex, IDirect3DSurface9** ppRenderTarget) {
        return -2147467263;
    }

    internal static unsafe int ProxySetDepthStencilSurface(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DSurface9* pNewZStencil) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetDepthStencilSurface(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DSurface9** ppZStencilSurface) {
        return -2147467263;
    }

    /// <summary>
    /// BeginScene and EndScene both return the failure code, so no scene bracket is ever open on
    /// the proxy.
    /// </summary>
    internal static unsafe int ProxyBeginScene(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy) {
        return -2147467263;
    }

    internal static unsafe int ProxyEndScene(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy) {
        return -2147467263;
    }

    internal static unsafe int ProxyClear(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Count, _D3DRECT* pRects, uint Flags, uint Color, float Z, uint Stencil) {
        return -2147467263;
    }

    internal static unsafe int ProxySetTransform(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DTRANSFORMSTATETYPE State, _D3DMATRIX* pMatrix) {
        return -2147467263;
    }

    /// <summary>
    /// Like the other Get members, this leaves *pMatrix untouched, so a caller must check the
    /// HRESULT before reading it.
    /// </summary>
    internal static unsafe int ProxyGetTransform(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DTRANSFORMSTATETYPE State, _D3DMATRIX* pMatrix) {
        return -2147467263;
    }

    internal static unsafe int ProxyMultiplyTransform(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DTRANSFORMSTATETYPE State, _D3DMATRIX* pMatrix) {
        return -2147467263;
    }

    internal static unsafe int ProxySetViewport(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DVIEWPORT9* pViewport) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetViewport(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DVIEWPORT9* pViewport) {
        return -2147467263;
    }

    internal static unsafe int ProxySetMaterial(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DMATERIAL9* pMaterial) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetMaterial(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DMATERIAL9* pMaterial) {
        return -2147467263;
    }

    internal static unsafe int ProxySetLight(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Index, _D3DLIGHT9* light) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetLight(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Index, _D3DLIGHT9* light) {
        return -2147467263;
    }

    internal static unsafe int ProxyLightEnable(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Index, int Enable) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetLightEnable(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Index, int* pEnable) {
        return -2147467263;
    }

    internal static unsafe int ProxySetClipPlane(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Index, float* pPlane) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetClipPlane(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Index, float* pPlane) {
        return -2147467263;
    }

    internal static unsafe int ProxySetRenderState(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DRENDERSTATETYPE State, uint Value) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetRenderState(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DRENDERSTATETYPE State, uint* pValue) {
        return -2147467263;
    }

    internal static unsafe int ProxyCreateStateBlock(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DSTATEBLOCKTYPE Type, IDirect3DStateBlock9** ppSB) {
        return -2147467263;
    }

    internal static unsafe int ProxyBeginStateBlock(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy) {
        return -2147467263;
    }

    internal static unsafe int ProxyEndStateBlock(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DStateBlock9** ppSB) {
        return -2147467263;
    }

    internal static unsafe int ProxySetClipStatus(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DCLIPSTATUS9* pClipStatus) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetClipStatus(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DCLIPSTATUS9* pClipStatus) {
        return -2147467263;
    }

    /// <summary>
    /// Texture, stage and sampler queries all fail, so the proxy keeps no binding state to report.
    /// </summary>
    internal static unsafe int ProxyGetTexture(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Stage, IDirect3DBaseTexture9** ppTexture) {
        return -2147467263;
    }

    internal static unsafe int ProxySetTexture(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Stage, IDirect3DBaseTexture9* pTexture) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetTextureStageState(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Stage, _D3DTEXTURESTAGESTATETYPE Type, uint* pValue) {
        return -2147467263;
    }

    internal static unsafe int ProxySetTextureStageState(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Stage, _D3DTEXTURESTAGESTATETYPE Type, uint Value) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetSamplerState(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Sampler, _D3DSAMPLERSTATETYPE Type, uint* pValue) {
        return -2147467263;
    }

    internal static unsafe int ProxySetSamplerState(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Sampler, _D3DSAMPLERSTATETYPE Type, uint Value) {
        return -2147467263;
    }

    internal static unsafe int ProxyValidateDevice(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint* pNumPasses) {
        return -2147467263;
    }

    internal static unsafe int ProxySetPaletteEntries(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint PaletteNumber, tagPALETTEENTRY* pEntries) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetPaletteEntries(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint PaletteNumber, tagPALETTEENTRY* pEntries) {
        return -2147467263;
    }

    internal static unsafe int ProxySetCurrentTexturePalette(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint PaletteNumber) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetCurrentTexturePalette(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint* PaletteNumber) {
        return -2147467263;
    }

    internal static unsafe int ProxySetScissorRect(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, tagRECT* pRect) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetScissorRect(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, tagRECT* pRect) {
        return -2147467263;
    }

    internal static unsafe int ProxySetSoftwareVertexProcessing(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, int bSoftware) {
        return -2147467263;
    }

    /// <summary>
    /// Returns 0, read as FALSE, rather than the failure code, because the signature carries a
    /// flag, not an HRESULT.
    /// </summary>
    internal static unsafe int ProxyGetSoftwareVertexProcessing(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy) {
        return 0;
    }

    internal static unsafe int ProxySetNPatchMode(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, float nSegments) {
        return -2147467263;
    }

    /// <summary>
    /// 0f is returned as a fixed value; no patch mode is stored by ProxySetNPatchMode.
    /// </summary>
    internal static unsafe float ProxyGetNPatchMode(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy) {
        return 0f;
    }

    internal static unsafe int ProxyDrawPrimitive(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DPRIMITIVETYPE PrimitiveType, uint StartVertex, uint PrimitiveCount) {
        return -2147467263;
    }

    internal static unsafe int ProxyDrawIndexedPrimitive(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DPRIMITIVETYPE PrimitiveType, int BaseVertexIndex, uint MinVertexIndex, uint NumVertices, uint startIndex, uint primCount) {
        return -2147467263;
    }

    internal static unsafe int ProxyDrawPrimitiveUP(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DPRIMITIVETYPE PrimitiveType, uint PrimitiveCount, void* pVertexStreamZeroData, uint VertexStreamZeroStride) {
        return -2147467263;
    }

    internal static unsafe int ProxyDrawIndexedPrimitiveUP(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DPRIMITIVETYPE PrimitiveType, uint MinVertexIndex, uint NumVertices, uint PrimitiveCount, void* pIndexData, _D3DFORMAT IndexDataFormat, void* pVertexStreamZeroData, uint VertexStreamZeroStride) {
        return -2147467263;
    }

    internal static unsafe int ProxyProcessVertices(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint SrcStartIndex, uint DestIndex, uint VertexCount, IDirect3DVertexBuffer9* pDestBuffer, IDirect3DVertexDeclaration9* pVertexDecl, uint Flags) {
        return -2147467263;
    }

    internal static unsafe int ProxyCreateVertexDeclaration(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DVERTEXELEMENT9* pVertexElements, IDirect3DVertexDeclaration9** ppDecl) {
        return -2147467263;
    }

    internal static unsafe int ProxySetVertexDeclaration(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DVertexDeclaration9* pDecl) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetVertexDeclaration(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DVertexDeclaration9** ppDecl) {
        return -2147467263;
    }

    internal static unsafe int ProxySetFVF(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint FVF) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetFVF(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint* pFVF) {
        return -2147467263;
    }

    internal static unsafe int ProxyCreateVertexShader(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint* pFunction, IDirect3DVertexShader9** ppShader) {
        return -2147467263;
    }

    internal static unsafe int ProxySetVertexShader(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DVertexShader9* pShader) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetVertexShader(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DVertexShader9** ppShader) {
        return -2147467263;
    }

    /// <summary>
    /// The vertex-shader constant getters fail, so values passed through the forwarding setters
    /// cannot be read back through the proxy.
    /// </summary>
    internal static unsafe int ProxyGetVertexShaderConstantF(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StartRegister, float* pConstantData, uint Vector4fCount) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetVertexShaderConstantI(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StartRegister, int* pConstantData, uint Vector4iCount) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetVertexShaderConstantB(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StartRegister, int* pConstantData, uint BoolCount) {
        return -2147467263;
    }

    /// <summary>
    /// The managed callback handle is stored 4 bytes past the start of the proxy, after the leading
    /// pointer-sized slot. This offset assumes a 32-bit layout and must match DestructDeviceProxy
    /// and every other shader-constant forwarder.
    /// </summary>
    internal static unsafe int ProxySetVertexShaderConstantF(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StartRegister, float* pConstantData, uint Vector4fCount) {
        // The call returns 0 no matter what the managed callback does. The count is passed through
        // unchanged: for example, 2 float4 registers starting at register 10 cover registers 10
        // and 11.
        GetShaderConstantCallback((CallbackHandleSlot*)((nint)proxy + 4)).SetVertexShaderConstantF(StartRegister, pConstantData, Vector4fCount);
        return 0;
    }

    internal static unsafe int ProxySetVertexShaderConstantI(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StartRegister, int* pConstantData, uint Vector4iCount) {
        // Each counted register holds four ints, so a count of 3 describes 12 ints at
        // pConstantData. The result is 0 once the callback returns.
        GetShaderConstantCallback((CallbackHandleSlot*)((nint)proxy + 4)).SetVertexShaderConstantI(StartRegister, pConstantData, Vector4iCount);
        return 0;
    }

    /// <summary>
    /// For the B variant, the count is a number of single bools, not of 4-component vectors.
    /// </summary>
    internal static unsafe int ProxySetVertexShaderConstantB(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StartRegister, int* pConstantData, uint BoolCount) {
        GetShaderConstantCallback((CallbackHandleSlot*)((nint)proxy + 4)).SetVertexShaderConstantB(StartRegister, pConstantData, BoolCount);
        return 0;
    }

    /// <summary>
    /// Stream and index-buffer binding calls fail; geometry does not reach the proxy through these
    /// members.
    /// </summary>
    internal static unsafe int ProxySetStreamSource(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StreamNumber, IDirect3DVertexBuffer9* pStreamData, uint OffsetInBytes, uint Stride) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetStreamSource(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StreamNumber, IDirect3DVertexBuffer9** ppStreamData, uint* OffsetInBytes, uint* pStride) {
        return -2147467263;
    }

    internal static unsafe int ProxySetStreamSourceFreq(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StreamNumber, uint Divider) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetStreamSourceFreq(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StreamNumber, uint* Divider) {
        return -2147467263;
    }

    internal static unsafe int ProxySetIndices(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DIndexBuffer9* pIndexData) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetIndices(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DIndexBuffer9** ppIndexData) {
        return -2147467263;
    }

    internal static unsafe int ProxyCreatePixelShader(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint* pFunction, IDirect3DPixelShader9** ppShader) {
        return -2147467263;
    }

    internal static unsafe int ProxySetPixelShader(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DPixelShader9* pShader) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetPixelShader(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, IDirect3DPixelShader9** ppShader) {
        return -2147467263;
    }

    /// <summary>
    /// The pixel-shader getters fail for the same reason as the vertex-shader getters, leaving
    /// pConstantData unwritten.
    /// </summary>
    internal static unsafe int ProxyGetPixelShaderConstantF(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StartRegister, float* pConstantData, uint Vector4fCount) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetPixelShaderConstantI(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StartRegister, int* pConstantData, uint Vector4iCount) {
        return -2147467263;
    }

    internal static unsafe int ProxyGetPixelShaderConstantB(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StartRegister, int* pConstantData, uint BoolCount) {
        return -2147467263;
    }

    /// <summary>
    /// The pixel-shader setters forward through the same callback handle at offset 4 as the
    /// vertex-shader setters.
    /// </summary>
    internal static unsafe int ProxySetPixelShaderConstantF(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StartRegister, float* pConstantData, uint Vector4fCount) {
        GetShaderConstantCallback((CallbackHandleSlot*)((nint)proxy + 4)).SetPixelShaderConstantF(StartRegister, pConstantData, Vector4fCount);
        return 0;
    }

    internal static unsafe int ProxySetPixelShaderConstantI(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StartRegister, int* pConstantData, uint Vector4iCount) {
        // As with the F variant, the result is 0 once the callback returns; nothing the callback
        // does changes it.
        GetShaderConstantCallback((CallbackHandleSlot*)((nint)proxy + 4)).SetPixelShaderConstantI(StartRegister, pConstantData, Vector4iCount);
        return 0;
    }

    internal static unsafe int ProxySetPixelShaderConstantB(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint StartRegister, int* pConstantData, uint BoolCount) {
        GetShaderConstantCallback((CallbackHandleSlot*)((nint)proxy + 4)).SetPixelShaderConstantB(StartRegister, pConstantData, BoolCount);
        return 0;
    }

    /// <summary>
    /// The patch and query members return the failure code, so handles and queries are never
    /// created through the proxy.
    /// </summary>
    internal static unsafe int ProxyDrawRectPatch(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Handle, float* pNumSegs, _D3DRECTPATCH_INFO* pRectPatchInfo) {
        return -2147467263;
    }

    internal static unsafe int ProxyDrawTriPatch(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Handle, float* pNumSegs, _D3DTRIPATCH_INFO* pTriPatchInfo) {
        return -2147467263;
    }

    internal static unsafe int ProxyDeletePatch(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint Handle) {
        return -2147467263;
    }

    internal static unsafe int ProxyCreateQuery(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, _D3DQUERYTYPE Type, IDirect3DQuery9** ppQuery) {
        return -2147467263;
    }

    /// <summary>
    /// This is an identity cast used only to view the device as IUnknown; no QueryInterface or
    /// reference counting happens.
    /// </summary>
    internal static unsafe IDirect3DDevice9* CheckDeviceInterface(IDirect3DDevice9* device) {
        CheckUnknownInterface((IUnknown*)device);
        return device;
    }

    /// <summary>
    /// Returns its argument unchanged. No reference count changes and no interface check is made.
    /// </summary>
    internal static unsafe IUnknown* CheckUnknownInterface(IUnknown* unknown) {
        return unknown;
    }

    /// <summary>
    /// The low bit of flags selects whether the memory is freed as well as destructed. With 0 only
    /// the GC handle is released and the storage stays with the caller. The pointer is returned
    /// either way, even after it has been freed.
    /// </summary>
    internal static unsafe void* DeleteDeviceProxy(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy, uint flags) {
        // The handle is freed before the storage. Calling delete first would leave
        // DestructDeviceProxy reading the handle slot from freed memory.
        DestructDeviceProxy(proxy);
        if ((flags & 1u) != 0u) {
            // Pairs with @new, so the proxy storage must have come from that allocator when bit 0
            // is set.
            delete(proxy);
        }
        return proxy;
    }
    /// <summary>
    /// This frees the GCHandle that kept the managed callback alive. After it runs, the slot holds
    /// 0, and any later forwarded constant call would resolve a freed handle.
    /// </summary>
    internal static unsafe void DestructDeviceProxy(global::Vortex.Interop.Direct3D.D3DDeviceProxy* proxy) {
        FreeCallbackHandle((CallbackHandleSlot*)((nint)proxy + 4));
    }

    /// <summary>
    /// This allocates a strong GCHandle and stores it truncated to 32 bits in the slot.
    /// FreeCallbackHandle must release it exactly once.
    /// </summary>
    internal static unsafe CallbackHandleSlot* AssignCallbackHandle(CallbackHandleSlot* target, global::Vortex.Interop.Direct3D.ShaderConstantCallback callback) {
        global::System.IntPtr handle = (global::System.IntPtr)global::System.Runtime.InteropServices.GCHandle.Alloc(callback);
        *(int*)target = handle.ToInt32();
        return target;
    }

    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeCallbackHandle(CallbackHandleSlot* state) {
        // After the free the slot holds 0; a second call would convert a zero IntPtr, which throws
        // InvalidOperationException.
        global::System.Runtime.InteropServices.GCHandle handle = (global::System.Runtime.InteropServices.GCHandle)new global::System.IntPtr(*(int*)state);
        handle.Free();
        *(int*)state = 0;
    }
    /// <summary>
    /// This throws InvalidCastException if the handle target is not a ShaderConstantCallback. It
    /// fails if the slot has already been freed.
    /// </summary>
    internal static unsafe global::Vortex.Interop.Direct3D.ShaderConstantCallback GetShaderConstantCallback(CallbackHandleSlot* state) {
        global::System.Runtime.InteropServices.GCHandle handle = (global::System.Runtime.InteropServices.GCHandle)new global::System.IntPtr(*(int*)state);
        return (global::Vortex.Interop.Direct3D.ShaderConstantCallback)handle.Target;
    }

    /// <summary>
    /// Identity cast. The pointer is returned with no QueryInterface and no reference-count change.
    /// </summary>
    internal static unsafe ID3DXInclude* AsInclude(ID3DXInclude* include) {
        return include;
    }

    /// <summary>
    /// Include open and close requests go to the managed D3DXShaderInclude whose handle sits at
    /// offset 4. The HRESULT it returns is passed straight back to D3DX.
    /// </summary>
    internal static unsafe int OpenShaderInclude(global::Vortex.Interop.Direct3D.NativeShaderInclude* include, _D3DXINCLUDE_TYPE IncludeType, sbyte* pFileName, void* pParentData, void** ppData, uint* pBytes) {
        // pFileName is a native narrow string passed through as a raw pointer. Data produced by
        // the managed include comes back to D3DX through ppData and pBytes.
        return GetShaderInclude((IncludeHandleSlot*)((nint)include + 4)).OpenInclude(IncludeType, pFileName, pParentData, ppData, pBytes);
    }

    internal static unsafe int CloseShaderInclude(global::Vortex.Interop.Direct3D.NativeShaderInclude* include, void* pData) {
        // pData is the same pointer that OpenShaderInclude placed in *ppData, handed back so the
        // managed include can release it.
        return GetShaderInclude((IncludeHandleSlot*)((nint)include + 4)).CloseInclude(pData);
    }

    /// <summary>
    /// The low bit of flags works the same way as in DeleteDeviceProxy: 1 also frees the storage,
    /// and 0 only releases the handle.
    /// </summary>
    internal static unsafe void* DeleteShaderInclude(global::Vortex.Interop.Direct3D.NativeShaderInclude* include, uint flags) {
        // The include handle is released before any storage is freed, matching the order in
        // DeleteDeviceProxy.
        DestructShaderInclude(include);
        if ((flags & 1u) != 0u) {
            delete(include);
        }
        return include;
    }

    internal static unsafe void DestructShaderInclude(global::Vortex.Interop.Direct3D.NativeShaderInclude* include) {
        // Frees the handle at offset 4. OpenShaderInclude or CloseShaderInclude called after this
        // would find 0 in the slot and fail.
        FreeIncludeHandle((IncludeHandleSlot*)((nint)include + 4));
    }

    internal static unsafe IncludeHandleSlot* AssignIncludeHandle(IncludeHandleSlot* target, global::Vortex.Interop.Direct3D.D3DXShaderInclude include) {
        // The strong handle keeps the managed include alive for as long as the native object holds
        // it. FreeIncludeHandle must release it exactly once.
        global::System.IntPtr handle = (global::System.IntPtr)global::System.Runtime.InteropServices.GCHandle.Alloc(include);
        *(int*)target = handle.ToInt32();
        return target;
    }
    /// <summary>
    /// This has the same copy rule as the callback handle: a fresh handle to the same target, freed
    /// independently.
    /// </summary>
    internal static unsafe IncludeHandleSlot* AssignIncludeHandle(IncludeHandleSlot* target, IncludeHandleSlot* source) {
        global::System.Runtime.InteropServices.GCHandle sourceHandle = (global::System.Runtime.InteropServices.GCHandle)new global::System.IntPtr(*(int*)source);
        // A null source target yields a new handle whose target is also null.
        global::System.IntPtr copy = (global::System.IntPtr)global::System.Runtime.InteropServices.GCHandle.Alloc(sourceHandle.Target);
        *(int*)target = copy.ToInt32();
        return target;
    }

    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeIncludeHandle(IncludeHandleSlot* state) {
        // Zeroing the slot after Free means a repeated call converts a zero IntPtr and throws
        // InvalidOperationException.
        global::System.Runtime.InteropServices.GCHandle handle = (global::System.Runtime.InteropServices.GCHandle)new global::System.IntPtr(*(int*)state);
        handle.Free();
        *(int*)state = 0;
    }

    internal static unsafe global::Vortex.Interop.Direct3D.D3DXShaderInclude GetShaderInclude(IncludeHandleSlot* state) {
        global::System.Runtime.InteropServices.GCHandle handle = (global::System.Runtime.InteropServices.GCHandle)new global::System.IntPtr(*(int*)state);
        // The cast throws InvalidCastException if the target is not a D3DXShaderInclude; a slot
        // already set to 0 fails earlier, at the handle conversion.
        return (global::Vortex.Interop.Direct3D.D3DXShaderInclude)handle.Target;
    }
}
