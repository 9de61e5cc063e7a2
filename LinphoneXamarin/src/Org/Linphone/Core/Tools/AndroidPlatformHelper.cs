/*
 * Binds the Java class named in the Register attribute to managed code, so that C# can call its
 * methods and managed subclasses can override its instance methods. Outgoing calls pack arguments
 * into JniArgumentValue slots and invoke the Java method through the shared _members table, using
 * a "name.signature" id string. Each overridable method also has a static n_ callback that Java
 * reaches through a delegate built on first request by its Get...Handler method. That callback
 * finds the managed peer for the Java this-reference and calls the virtual managed member, so an
 * override also sees calls made from Java. Local JNI references made for arguments are deleted in
 * finally blocks, and GC.KeepAlive holds argument wrappers until each call returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Org.Linphone.Core.Tools {

	/// <summary>
	/// DoNotGenerateAcw tells the build not to emit a Java wrapper class for this type, because it
	/// binds to an existing Java class at the given path.
	/// </summary>
	[Register("org/linphone/core/tools/AndroidPlatformHelper", DoNotGenerateAcw = true)]
	public class AndroidPlatformHelper : Java.Lang.Object {

		/// <summary>
		/// One cached callback delegate per overridable Java method. Each stays null until its
		/// Get...Handler runs and is reused after that. Being static keeps the delegate reachable
		/// for as long as Java may call it.
		/// </summary>
		static Delegate cb_getCachePath;
		static Delegate cb_getHandler;
		static Delegate cb_isActiveNetworkWifiOnlyCompliant;
		static Delegate cb_isInBackground;
		static Delegate cb_getNativeLibraryDir;
		static Delegate cb_getPowerManager;
		static Delegate cb_acquireCpuLock;
		static Delegate cb_acquireMcastLock;
		static Delegate cb_acquireWifiLock;
		static Delegate cb_copyEvenIfExists_ILjava_lang_String_;
		static Delegate cb_copyFromPackage_ILjava_io_File_;
		static Delegate cb_copyIfNotExist_ILjava_lang_String_;
		static Delegate cb_disableAudioRouteChanges_Z;
		static Delegate cb_getDnsServers;
		static Delegate cb_onLinphoneCoreStart_Z;
		static Delegate cb_onLinphoneCoreStop;
		static Delegate cb_onWifiOnlyEnabled_Z;
		static Delegate cb_releaseCpuLock;
		static Delegate cb_releaseMcastLock;
		static Delegate cb_releaseWifiLock;
		static Delegate cb_resizeVideoPreview_II;
		static Delegate cb_rotateVideoPreview;
		static Delegate cb_setParticipantDeviceVideoRenderingView_JLjava_lang_Object_;
		static Delegate cb_setVideoPreviewView_Ljava_lang_Object_;
		static Delegate cb_setVideoRenderingView_Ljava_lang_Object_;
		static Delegate cb_updateDnsServers_Ljava_util_ArrayList_;
		static Delegate cb_updateNetworkReachability;

		/// <summary>
		/// JNI class handle, read from _members on each access rather than stored separately.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Hands the runtime the shared member table, so method-id lookups and peer-type checks use
		/// this class's Java type.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType, lets the runtime tell a plain wrapper of this Java class
		/// apart from a managed subclass of it.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The runtime uses this constructor to wrap a Java instance that already exists. The
		/// transfer value says whether the wrapper takes ownership of the reference.
		/// </summary>
		protected AndroidPlatformHelper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Creates a new Java instance and binds it to this managed object. Argument order must
		/// match the (JLjava/lang/Object;Z)V signature: a long, an object reference, then a
		/// boolean.
		/// </summary>
		[Register(".ctor", "(JLjava/lang/Object;Z)V", "")]
		public unsafe AndroidPlatformHelper(long nativePtr, Java.Lang.Object ctx_obj, bool wifiOnly) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "(JLjava/lang/Object;Z)V";

			// Handle is non-zero only when the runtime attached a Java instance before this
			// constructor body ran. Returning here keeps a second Java object from being created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue[3];
				__args[0] = new JniArgumentValue(nativePtr);
				// A null ctx_obj is passed to Java as a null reference rather than throwing here.
				__args[1] = new JniArgumentValue(ctx_obj == null ? IntPtr.Zero : ctx_obj.Handle);
				__args[2] = new JniArgumentValue(wifiOnly);
				// Allocates the Java object for GetType(), so a managed subclass gets an object of
				// its own Java type.
				var __r = _members.InstanceMethods.StartCreateInstance(__id, GetType(), __args);
				// The wrapper takes over the local reference from the allocation. This happens
				// before FinishCreateInstance, so the Java constructor runs on an object already
				// bound to this peer.
				SetHandle(__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor with the same id and arguments used for allocation.
				_members.InstanceMethods.FinishCreateInstance(__id, this, __args);
			} finally {
				// Keeps ctx_obj's wrapper reachable until the JNI calls finish, so the raw handle
				// copied into __args stays valid throughout.
				GC.KeepAlive(ctx_obj);
			}
		}

		/// <summary>
		/// The Register attribute on CachePath names this method. When a managed subclass overrides
		/// the member, the runtime calls it to get the delegate it registers as the Java-side
		/// native. The delegate is built once and then returned from the cache.
		/// </summary>
		static Delegate GetGetCachePathHandler()
		{
			if (cb_getCachePath == null)
				cb_getCachePath = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetCachePath));
			return cb_getCachePath;
		}

		/// <summary>
		/// Entry point when Java calls getCachePath on an overriding instance. DoNotTransfer is
		/// used because JNI owns the this-reference for the length of the callback. NewString
		/// produces a new local reference, which JNI hands back to Java as the result.
		/// </summary>
		static IntPtr n_GetCachePath(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString(__this.CachePath);
		}

		/// <summary>
		/// Calls the Java getter. When the instance's runtime type is this class, the call
		/// dispatches virtually. For a managed subclass, the library calls the Java implementation
		/// nonvirtually, so a base call from an override reaches Java instead of looping back into
		/// the override.
		/// </summary>
		public virtual unsafe string CachePath {
			[Register("getCachePath", "()Ljava/lang/String;", "GetGetCachePathHandler")]
			get {
				const string __id = "getCachePath.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
				// Converts the returned Java string and deletes its local reference. A null Java
				// result gives null.
				return JNIEnv.GetString(__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetHandlerHandler()
		{
			if (cb_getHandler == null)
				cb_getHandler = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetHandler));
			return cb_getHandler;
		}

		static IntPtr n_GetHandler(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Gives Java a new local reference for the managed Handler's peer. A null property
			// value becomes a null reference.
			return JNIEnv.ToLocalJniHandle(__this.Handler);
		}

		public virtual unsafe Android.OS.Handler Handler {
			[Register("getHandler", "()Landroid/os/Handler;", "GetGetHandlerHandler")]
			get {
				const string __id = "getHandler.()Landroid/os/Handler;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
				// Reuses an existing managed peer for the returned Java object where one exists,
				// and takes ownership of the local reference.
				return GetObject<Android.OS.Handler>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetIsActiveNetworkWifiOnlyCompliantHandler()
		{
			if (cb_isActiveNetworkWifiOnlyCompliant == null)
				cb_isActiveNetworkWifiOnlyCompliant = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_Z(n_IsActiveNetworkWifiOnlyCompliant));
			return cb_isActiveNetworkWifiOnlyCompliant;
		}

		static bool n_IsActiveNetworkWifiOnlyCompliant(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Booleans cross JNI by value, so there is no reference to convert or release on this
			// path.
			return __this.IsActiveNetworkWifiOnlyCompliant;
		}

		/// <summary>
		/// Reads a Java boolean directly. Unlike the string and object getters, no result reference
		/// has to be freed.
		/// </summary>
		public virtual unsafe bool IsActiveNetworkWifiOnlyCompliant {
			[Register("isActiveNetworkWifiOnlyCompliant", "()Z", "GetIsActiveNetworkWifiOnlyCompliantHandler")]
			get {
				const string __id = "isActiveNetworkWifiOnlyCompliant.()Z";
				return _members.InstanceMethods.InvokeVirtualBooleanMethod(__id, this, null);
			}
		}

		static Delegate GetIsInBackgroundHandler()
		{
			if (cb_isInBackground == null)
				cb_isInBackground = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_Z(n_IsInBackground));
			return cb_isInBackground;
		}

		static bool n_IsInBackground(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsInBackground;
		}

		public virtual unsafe bool IsInBackground {
			[Register("isInBackground", "()Z", "GetIsInBackgroundHandler")]
			get {
				const string __id = "isInBackground.()Z";
				return _members.InstanceMethods.InvokeVirtualBooleanMethod(__id, this, null);
			}
		}

		static Delegate GetGetNativeLibraryDirHandler()
		{
			if (cb_getNativeLibraryDir == null)
				cb_getNativeLibraryDir = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetNativeLibraryDir));
			return cb_getNativeLibraryDir;
		}

		static IntPtr n_GetNativeLibraryDir(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Same string marshalling as n_GetCachePath: a new local reference is returned for
			// Java to receive.
			return JNIEnv.NewString(__this.NativeLibraryDir);
		}

		public virtual unsafe string NativeLibraryDir {
			[Register("getNativeLibraryDir", "()Ljava/lang/String;", "GetGetNativeLibraryDirHandler")]
			get {
				const string __id = "getNativeLibraryDir.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
				// TransferLocalRef frees the Java string reference after conversion, so repeated
				// reads do not build up local references.
				return JNIEnv.GetString(__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetPowerManagerHandler()
		{
			if (cb_getPowerManager == null)
				cb_getPowerManager = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetPowerManager));
			return cb_getPowerManager;
		}

		static IntPtr n_GetPowerManager(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Java declares the result as Object, so the override's value is passed back as an
			// untyped reference.
			return JNIEnv.ToLocalJniHandle(__this.PowerManager);
		}

		/// <summary>
		/// Typed as Java.Lang.Object to match the Java signature. Callers that need a specific type
		/// must convert the wrapper themselves, for example with JavaCast.
		/// </summary>
		public virtual unsafe Java.Lang.Object PowerManager {
			[Register("getPowerManager", "()Ljava/lang/Object;", "GetGetPowerManagerHandler")]
			get {
				const string __id = "getPowerManager.()Ljava/lang/Object;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
				return GetObject<Java.Lang.Object>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetAcquireCpuLockHandler()
		{
			if (cb_acquireCpuLock == null)
				cb_acquireCpuLock = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_AcquireCpuLock));
			return cb_acquireCpuLock;
		}

		static void n_AcquireCpuLock(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the Java call to the managed virtual method, which is either an override or
			// the base call back into Java.
			__this.AcquireCpuLock();
		}

		[Register("acquireCpuLock", "()V", "GetAcquireCpuLockHandler")]
		public virtual unsafe void AcquireCpuLock()
		{
			const string __id = "acquireCpuLock.()V";
			// Takes no arguments, so a null argument pointer is passed.
			_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, null);
		}

		static Delegate GetAcquireMcastLockHandler()
		{
			if (cb_acquireMcastLock == null)
				cb_acquireMcastLock = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_AcquireMcastLock));
			return cb_acquireMcastLock;
		}

		static void n_AcquireMcastLock(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.AcquireMcastLock();
		}

		[Register("acquireMcastLock", "()V", "GetAcquireMcastLockHandler")]
		public virtual unsafe void AcquireMcastLock()
		{
			const string __id = "acquireMcastLock.()V";
			// Same pattern as AcquireCpuLock: no arguments, no result, nothing to release.
			_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, null);
		}

		static Delegate GetAcquireWifiLockHandler()
		{
			if (cb_acquireWifiLock == null)
				cb_acquireWifiLock = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_AcquireWifiLock));
			return cb_acquireWifiLock;
		}

		static void n_AcquireWifiLock(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.AcquireWifiLock();
		}

		[Register("acquireWifiLock", "()V", "GetAcquireWifiLockHandler")]
		public virtual unsafe void AcquireWifiLock()
		{
			const string __id = "acquireWifiLock.()V";
			// A void call with no arguments. Any Java exception surfaces as a managed exception
			// from this call.
			_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, null);
		}

		/// <summary>
		/// A static method with an empty connector, so it cannot be overridden and has no n_
		/// callback. Each argument may be null: a null ctx or string reaches Java as a null
		/// reference.
		/// </summary>
		[Register("copyAssetsFromPackage", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static unsafe void CopyAssetsFromPackage(Android.Content.Context ctx, string fromPath, string toPath)
		{
			const string __id = "copyAssetsFromPackage.(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)V";
			// Both Java strings are created before the try, so the finally can always delete them
			// once the call returns or throws.
			IntPtr native_fromPath = JNIEnv.NewString(fromPath);
			IntPtr native_toPath = JNIEnv.NewString(toPath);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue[3];
				__args[0] = new JniArgumentValue(ctx == null ? IntPtr.Zero : ctx.Handle);
				__args[1] = new JniArgumentValue(native_fromPath);
				__args[2] = new JniArgumentValue(native_toPath);
				// A static invoke uses no instance, only the class's method id and the three
				// argument slots.
				_members.StaticMethods.InvokeVoidMethod(__id, __args);
			} finally {
				// Frees the two argument strings even when Java throws, so no local references
				// leak from a failed call.
				JNIEnv.DeleteLocalRef(native_fromPath);
				JNIEnv.DeleteLocalRef(native_toPath);
				// Holds ctx alive until the call returns, because only its raw handle was copied
				// into the argument slot.
				GC.KeepAlive(ctx);
			}
		}

		static Delegate GetCopyEvenIfExists_ILjava_lang_String_Handler()
		{
			if (cb_copyEvenIfExists_ILjava_lang_String_ == null)
				cb_copyEvenIfExists_ILjava_lang_String_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPIL_V(n_CopyEvenIfExists_ILjava_lang_String_));
			return cb_copyEvenIfExists_ILjava_lang_String_;
		}

		/// <summary>
		/// The Java string argument is converted without taking ownership, because JNI frees the
		/// callback's argument references itself.
		/// </summary>
		static void n_CopyEvenIfExists_ILjava_lang_String_(IntPtr jnienv, IntPtr native__this, int ressourceId, IntPtr native_target)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var target = JNIEnv.GetString(native_target, JniHandleOwnership.DoNotTransfer);
			__this.CopyEvenIfExists(ressourceId, target);
		}

		/// <summary>
		/// Passes the int id and the target path in that order, matching (ILjava/lang/String;)V.
		/// The path becomes a temporary Java string that is deleted afterwards.
		/// </summary>
		[Register("copyEvenIfExists", "(ILjava/lang/String;)V", "GetCopyEvenIfExists_ILjava_lang_String_Handler")]
		public virtual unsafe void CopyEvenIfExists(int ressourceId, string target)
		{
			const string __id = "copyEvenIfExists.(ILjava/lang/String;)V";
			IntPtr native_target = JNIEnv.NewString(target);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue[2];
				__args[0] = new JniArgumentValue(ressourceId);
				__args[1] = new JniArgumentValue(native_target);
				_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, __args);
			} finally {
				// Deleted in finally, so the temporary string is released even if the Java call
				// throws.
				JNIEnv.DeleteLocalRef(native_target);
			}
		}

		static Delegate GetCopyFromPackage_ILjava_io_File_Handler()
		{
			if (cb_copyFromPackage_ILjava_io_File_ == null)
				cb_copyFromPackage_ILjava_io_File_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPIL_V(n_CopyFromPackage_ILjava_io_File_));
			return cb_copyFromPackage_ILjava_io_File_;
		}

		static void n_CopyFromPackage_ILjava_io_File_(IntPtr jnienv, IntPtr native__this, int ressourceId, IntPtr native_target)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The File argument is wrapped, or matched to an existing peer, without taking
			// ownership of JNI's reference.
			var target = GetObject<Java.IO.File>(native_target, JniHandleOwnership.DoNotTransfer);
			__this.CopyFromPackage(ressourceId, target);
		}

		[Register("copyFromPackage", "(ILjava/io/File;)V", "GetCopyFromPackage_ILjava_io_File_Handler")]
		public virtual unsafe void CopyFromPackage(int ressourceId, Java.IO.File target)
		{
			const string __id = "copyFromPackage.(ILjava/io/File;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue[2];
				__args[0] = new JniArgumentValue(ressourceId);
				// A File object already has a Java handle, so no temporary reference is created. A
				// null target is passed as a null reference.
				__args[1] = new JniArgumentValue(target == null ? IntPtr.Zero : target.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, __args);
			} finally {
				// No local reference is deleted here, because the handle belongs to target. Only
				// its lifetime is extended over the call.
				GC.KeepAlive(target);
			}
		}

		static Delegate GetCopyIfNotExist_ILjava_lang_String_Handler()
		{
			if (cb_copyIfNotExist_ILjava_lang_String_ == null)
				cb_copyIfNotExist_ILjava_lang_String_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPIL_V(n_CopyIfNotExist_ILjava_lang_String_));
			return cb_copyIfNotExist_ILjava_lang_String_;
		}

		static void n_CopyIfNotExist_ILjava_lang_String_(IntPtr jnienv, IntPtr native__this, int ressourceId, IntPtr native_target)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var target = JNIEnv.GetString(native_target, JniHandleOwnership.DoNotTransfer);
			// Same argument handling as the CopyEvenIfExists callback: borrowed string and
			// forwarded id.
			__this.CopyIfNotExist(ressourceId, target);
		}

		[Register("copyIfNotExist", "(ILjava/lang/String;)V", "GetCopyIfNotExist_ILjava_lang_String_Handler")]
		public virtual unsafe void CopyIfNotExist(int ressourceId, string target)
		{
			const string __id = "copyIfNotExist.(ILjava/lang/String;)V";
			IntPtr native_target = JNIEnv.NewString(target);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue[2];
				__args[0] = new JniArgumentValue(ressourceId);
				__args[1] = new JniArgumentValue(native_target);
				// Uses the same slot layout as CopyEvenIfExists, with only the Java method id
				// differing.
				_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef(native_target);
			}
		}

		static Delegate GetDisableAudioRouteChanges_ZHandler()
		{
			if (cb_disableAudioRouteChanges_Z == null)
				cb_disableAudioRouteChanges_Z = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPZ_V(n_DisableAudioRouteChanges_Z));
			return cb_disableAudioRouteChanges_Z;
		}

		static void n_DisableAudioRouteChanges_Z(IntPtr jnienv, IntPtr native__this, bool disable)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the boolean unchanged to the managed virtual method.
			__this.DisableAudioRouteChanges(disable);
		}

		[Register("disableAudioRouteChanges", "(Z)V", "GetDisableAudioRouteChanges_ZHandler")]
		public virtual unsafe void DisableAudioRouteChanges(bool disable)
		{
			const string __id = "disableAudioRouteChanges.(Z)V";
			// A single by-value slot is all this call needs. With nothing to release, there is no
			// try/finally.
			JniArgumentValue* __args = stackalloc JniArgumentValue[1];
			__args[0] = new JniArgumentValue(disable);
			_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, __args);
		}

		/// <summary>
		/// A static lookup that cannot be overridden. It returns the Java string result converted
		/// to managed form, and null if Java returns null.
		/// </summary>
		[Register("getConfigPath", "(Landroid/content/Context;)Ljava/lang/String;", "")]
		public static unsafe string GetConfigPath(Android.Content.Context context)
		{
			const string __id = "getConfigPath.(Landroid/content/Context;)Ljava/lang/String;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue[1];
				__args[0] = new JniArgumentValue(context == null ? IntPtr.Zero : context.Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod(__id, __args);
				// The conversion also deletes the result's local reference, so the finally only
				// has to keep context alive.
				return JNIEnv.GetString(__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive(context);
			}
		}

		/// <summary>
		/// Same marshalling as GetConfigPath, against a different Java method id.
		/// </summary>
		[Register("getDataPath", "(Landroid/content/Context;)Ljava/lang/String;", "")]
		public static unsafe string GetDataPath(Android.Content.Context context)
		{
			const string __id = "getDataPath.(Landroid/content/Context;)Ljava/lang/String;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue[1];
				__args[0] = new JniArgumentValue(context == null ? IntPtr.Zero : context.Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod(__id, __args);
				return JNIEnv.GetString(__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive(context);
			}
		}

		static Delegate GetGetDnsServersHandler()
		{
			if (cb_getDnsServers == null)
				cb_getDnsServers = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetDnsServers));
			return cb_getDnsServers;
		}

		static IntPtr n_GetDnsServers(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Converts the managed string array into a new Java String[] and returns it to Java as
			// a local reference.
			return JNIEnv.NewArray(__this.GetDnsServers());
		}

		[Register("getDnsServers", "()[Ljava/lang/String;", "GetGetDnsServersHandler")]
		public virtual unsafe string[] GetDnsServers()
		{
			const string __id = "getDnsServers.()[Ljava/lang/String;";
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
			// Copies the Java String[] into a managed array, frees the local reference, and casts
			// the result to string[].
			return (string[]) JNIEnv.GetArray(__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof(string));
		}

		/// <summary>
		/// Same static, non-overridable pattern as GetConfigPath and GetDataPath.
		/// </summary>
		[Register("getDownloadPath", "(Landroid/content/Context;)Ljava/lang/String;", "")]
		public static unsafe string GetDownloadPath(Android.Content.Context context)
		{
			const string __id = "getDownloadPath.(Landroid/content/Context;)Ljava/lang/String;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue[1];
				__args[0] = new JniArgumentValue(context == null ? IntPtr.Zero : context.Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod(__id, __args);
				return JNIEnv.GetString(__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive(context);
			}
		}

		static Delegate GetOnLinphoneCoreStart_ZHandler()
		{
			if (cb_onLinphoneCoreStart_Z == null)
				cb_onLinphoneCoreStart_Z = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPZ_V(n_OnLinphoneCoreStart_Z));
			return cb_onLinphoneCoreStart_Z;
		}

		static void n_OnLinphoneCoreStart_Z(IntPtr jnienv, IntPtr native__this, bool monitoringEnabled)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the flag so that an override receives the same value Java passed.
			__this.OnLinphoneCoreStart(monitoringEnabled);
		}

		[Register("onLinphoneCoreStart", "(Z)V", "GetOnLinphoneCoreStart_ZHandler")]
		public virtual unsafe void OnLinphoneCoreStart(bool monitoringEnabled)
		{
			const string __id = "onLinphoneCoreStart.(Z)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue[1];
			__args[0] = new JniArgumentValue(monitoringEnabled);
			// One boolean slot, matching the (Z)V signature.
			_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, __args);
		}

		static Delegate GetOnLinphoneCoreStopHandler()
		{
			if (cb_onLinphoneCoreStop == null)
				cb_onLinphoneCoreStop = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_OnLinphoneCoreStop));
			return cb_onLinphoneCoreStop;
		}

		static void n_OnLinphoneCoreStop(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Takes no arguments: it only resolves the peer and calls the virtual stop method.
			__this.OnLinphoneCoreStop();
		}

		[Register("onLinphoneCoreStop", "()V", "GetOnLinphoneCoreStopHandler")]
		public virtual unsafe void OnLinphoneCoreStop()
		{
			const string __id = "onLinphoneCoreStop.()V";
			// No arguments and no result. The null argument pointer matches the ()V signature.
			_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, null);
		}

		static Delegate GetOnWifiOnlyEnabled_ZHandler()
		{
			if (cb_onWifiOnlyEnabled_Z == null)
				cb_onWifiOnlyEnabled_Z = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPZ_V(n_OnWifiOnlyEnabled_Z));
			return cb_onWifiOnlyEnabled_Z;
		}

		static void n_OnWifiOnlyEnabled_Z(IntPtr jnienv, IntPtr native__this, bool enabled)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Passes the boolean straight through to the managed virtual method.
			__this.OnWifiOnlyEnabled(enabled);
		}

		[Register("onWifiOnlyEnabled", "(Z)V", "GetOnWifiOnlyEnabled_ZHandler")]
		public virtual unsafe void OnWifiOnlyEnabled(bool enabled)
		{
			const string __id = "onWifiOnlyEnabled.(Z)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue[1];
			__args[0] = new JniArgumentValue(enabled);
			// The enabled flag is the only slot sent to Java.
			_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, __args);
		}

		static Delegate GetReleaseCpuLockHandler()
		{
			if (cb_releaseCpuLock == null)
				cb_releaseCpuLock = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_ReleaseCpuLock));
			return cb_releaseCpuLock;
		}

		static void n_ReleaseCpuLock(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Resolves the peer and calls ReleaseCpuLock, the counterpart of the AcquireCpuLock
			// callback.
			__this.ReleaseCpuLock();
		}

		[Register("releaseCpuLock", "()V", "GetReleaseCpuLockHandler")]
		public virtual unsafe void ReleaseCpuLock()
		{
			const string __id = "releaseCpuLock.()V";
			// No arguments, so no slots are allocated.
			_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, null);
		}

		static Delegate GetReleaseMcastLockHandler()
		{
			if (cb_releaseMcastLock == null)
				cb_releaseMcastLock = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_ReleaseMcastLock));
			return cb_releaseMcastLock;
		}

		static void n_ReleaseMcastLock(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.ReleaseMcastLock();
		}

		[Register("releaseMcastLock", "()V", "GetReleaseMcastLockHandler")]
		public virtual unsafe void ReleaseMcastLock()
		{
			const string __id = "releaseMcastLock.()V";
			// Same no-argument void call as the other lock methods.
			_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, null);
		}

		static Delegate GetReleaseWifiLockHandler()
		{
			if (cb_releaseWifiLock == null)
				cb_releaseWifiLock = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_ReleaseWifiLock));
			return cb_releaseWifiLock;
		}

		static void n_ReleaseWifiLock(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.ReleaseWifiLock();
		}

		[Register("releaseWifiLock", "()V", "GetReleaseWifiLockHandler")]
		public virtual unsafe void ReleaseWifiLock()
		{
			const string __id = "releaseWifiLock.()V";
			// No arguments, so nothing is marshalled and nothing is freed.
			_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, null);
		}

		static Delegate GetResizeVideoPreview_IIHandler()
		{
			if (cb_resizeVideoPreview_II == null)
				cb_resizeVideoPreview_II = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPII_V(n_ResizeVideoPreview_II));
			return cb_resizeVideoPreview_II;
		}

		/// <summary>
		/// Width and height arrive as plain ints and are forwarded in the same order.
		/// </summary>
		static void n_ResizeVideoPreview_II(IntPtr jnienv, IntPtr native__this, int width, int height)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.ResizeVideoPreview(width, height);
		}

		[Register("resizeVideoPreview", "(II)V", "GetResizeVideoPreview_IIHandler")]
		public virtual unsafe void ResizeVideoPreview(int width, int height)
		{
			const string __id = "resizeVideoPreview.(II)V";
			// Two int slots in width, height order, matching (II)V. Swapping them would pass the
			// values to the wrong parameters.
			JniArgumentValue* __args = stackalloc JniArgumentValue[2];
			__args[0] = new JniArgumentValue(width);
			__args[1] = new JniArgumentValue(height);
			_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, __args);
		}

		static Delegate GetRotateVideoPreviewHandler()
		{
			if (cb_rotateVideoPreview == null)
				cb_rotateVideoPreview = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_RotateVideoPreview));
			return cb_rotateVideoPreview;
		}

		static void n_RotateVideoPreview(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Takes no arguments: it only locates the peer and dispatches.
			__this.RotateVideoPreview();
		}

		[Register("rotateVideoPreview", "()V", "GetRotateVideoPreviewHandler")]
		public virtual unsafe void RotateVideoPreview()
		{
			const string __id = "rotateVideoPreview.()V";
			// A void call with no arguments.
			_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, null);
		}

		static Delegate GetSetParticipantDeviceVideoRenderingView_JLjava_lang_Object_Handler()
		{
			if (cb_setParticipantDeviceVideoRenderingView_JLjava_lang_Object_ == null)
				cb_setParticipantDeviceVideoRenderingView_JLjava_lang_Object_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPJL_V(n_SetParticipantDeviceVideoRenderingView_JLjava_lang_Object_));
			return cb_setParticipantDeviceVideoRenderingView_JLjava_lang_Object_;
		}

		static void n_SetParticipantDeviceVideoRenderingView_JLjava_lang_Object_(IntPtr jnienv, IntPtr native__this, long participantDevice, IntPtr native_view)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The view reference is wrapped without ownership. A null Java view gives a null
			// managed argument.
			var view = GetObject<Java.Lang.Object>(native_view, JniHandleOwnership.DoNotTransfer);
			__this.SetParticipantDeviceVideoRenderingView(participantDevice, view);
		}

		/// <summary>
		/// The long participantDevice value is passed by value in the first slot. The view may be
		/// null and is sent as a null reference.
		/// </summary>
		[Register("setParticipantDeviceVideoRenderingView", "(JLjava/lang/Object;)V", "GetSetParticipantDeviceVideoRenderingView_JLjava_lang_Object_Handler")]
		public virtual unsafe void SetParticipantDeviceVideoRenderingView(long participantDevice, Java.Lang.Object view)
		{
			const string __id = "setParticipantDeviceVideoRenderingView.(JLjava/lang/Object;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue[2];
				__args[0] = new JniArgumentValue(participantDevice);
				__args[1] = new JniArgumentValue(view == null ? IntPtr.Zero : view.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, __args);
			} finally {
				// Keeps the view wrapper alive until Java returns, since only its handle was
				// copied.
				GC.KeepAlive(view);
			}
		}

		static Delegate GetSetVideoPreviewView_Ljava_lang_Object_Handler()
		{
			if (cb_setVideoPreviewView_Ljava_lang_Object_ == null)
				cb_setVideoPreviewView_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_SetVideoPreviewView_Ljava_lang_Object_));
			return cb_setVideoPreviewView_Ljava_lang_Object_;
		}

		static void n_SetVideoPreviewView_Ljava_lang_Object_(IntPtr jnienv, IntPtr native__this, IntPtr native_view)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Same borrowed wrapping of the view argument as in the participant-device callback.
			var view = GetObject<Java.Lang.Object>(native_view, JniHandleOwnership.DoNotTransfer);
			__this.SetVideoPreviewView(view);
		}

		[Register("setVideoPreviewView", "(Ljava/lang/Object;)V", "GetSetVideoPreviewView_Ljava_lang_Object_Handler")]
		public virtual unsafe void SetVideoPreviewView(Java.Lang.Object view)
		{
			const string __id = "setVideoPreviewView.(Ljava/lang/Object;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue[1];
				// A null view is sent to Java as a null reference.
				__args[0] = new JniArgumentValue(view == null ? IntPtr.Zero : view.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, __args);
			} finally {
				GC.KeepAlive(view);
			}
		}

		static Delegate GetSetVideoRenderingView_Ljava_lang_Object_Handler()
		{
			if (cb_setVideoRenderingView_Ljava_lang_Object_ == null)
				cb_setVideoRenderingView_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_SetVideoRenderingView_Ljava_lang_Object_));
			return cb_setVideoRenderingView_Ljava_lang_Object_;
		}

		static void n_SetVideoRenderingView_Ljava_lang_Object_(IntPtr jnienv, IntPtr native__this, IntPtr native_view)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Wraps the incoming view without taking ownership and forwards it.
			var view = GetObject<Java.Lang.Object>(native_view, JniHandleOwnership.DoNotTransfer);
			__this.SetVideoRenderingView(view);
		}

		[Register("setVideoRenderingView", "(Ljava/lang/Object;)V", "GetSetVideoRenderingView_Ljava_lang_Object_Handler")]
		public virtual unsafe void SetVideoRenderingView(Java.Lang.Object view)
		{
			const string __id = "setVideoRenderingView.(Ljava/lang/Object;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue[1];
				// Same single-object marshalling as SetVideoPreviewView, against a different
				// method id.
				__args[0] = new JniArgumentValue(view == null ? IntPtr.Zero : view.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, __args);
			} finally {
				GC.KeepAlive(view);
			}
		}

		static Delegate GetUpdateDnsServers_Ljava_util_ArrayList_Handler()
		{
			if (cb_updateDnsServers_Ljava_util_ArrayList_ == null)
				cb_updateDnsServers_Ljava_util_ArrayList_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_UpdateDnsServers_Ljava_util_ArrayList_));
			return cb_updateDnsServers_Ljava_util_ArrayList_;
		}

		static void n_UpdateDnsServers_Ljava_util_ArrayList_(IntPtr jnienv, IntPtr native__this, IntPtr native_dnsServers)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Presents the Java ArrayList as an IList<string> without taking ownership of JNI's
			// reference.
			var dnsServers = JavaList<string>.FromJniHandle(native_dnsServers, JniHandleOwnership.DoNotTransfer);
			__this.UpdateDnsServers(dnsServers);
		}

		/// <summary>
		/// The Java signature requires an ArrayList, so the managed list is turned into a Java list
		/// reference before the call.
		/// </summary>
		[Register("updateDnsServers", "(Ljava/util/ArrayList;)V", "GetUpdateDnsServers_Ljava_util_ArrayList_Handler")]
		public virtual unsafe void UpdateDnsServers(IList<string> dnsServers)
		{
			const string __id = "updateDnsServers.(Ljava/util/ArrayList;)V";
			// Produces a local reference to a Java list for dnsServers. That reference is deleted
			// in the finally.
			IntPtr native_dnsServers = JavaList<string>.ToLocalJniHandle(dnsServers);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue[1];
				__args[0] = new JniArgumentValue(native_dnsServers);
				_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef(native_dnsServers);
				// Keeps the managed list alive until the call has finished.
				GC.KeepAlive(dnsServers);
			}
		}

		static Delegate GetUpdateNetworkReachabilityHandler()
		{
			if (cb_updateNetworkReachability == null)
				cb_updateNetworkReachability = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_UpdateNetworkReachability));
			return cb_updateNetworkReachability;
		}

		static void n_UpdateNetworkReachability(IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<AndroidPlatformHelper>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Resolves the peer and calls the virtual method, with no arguments.
			__this.UpdateNetworkReachability();
		}

		[Register("updateNetworkReachability", "()V", "GetUpdateNetworkReachabilityHandler")]
		public virtual unsafe void UpdateNetworkReachability()
		{
			const string __id = "updateNetworkReachability.()V";
			// A void call with no arguments. Any Java exception is raised to the caller.
			_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, null);
		}

		/// <summary>
		/// The shared member table for this binding. It ties the Java class path to this managed
		/// type and caches method ids looked up by the "name.signature" strings above. Being a
		/// static readonly initializer, it is set before any member above can use it, even though
		/// it is declared last.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers("org/linphone/core/tools/AndroidPlatformHelper", typeof(AndroidPlatformHelper));
	}
}
