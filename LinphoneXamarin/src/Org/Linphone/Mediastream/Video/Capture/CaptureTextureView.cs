/*
 * Exposes a Java TextureView subclass to C# through JNI, so managed code can create it, query its
 * preview geometry and display mode, rotate it, set its aspect ratio and reach its protected
 * fields. Every managed member turns into a JNI call by way of the static _members table, which is
 * keyed by a "name.signature" string. Calls also run the other way: each n_ method receives a call
 * from the Java side, finds the managed wrapper for the Java object and forwards the call to the
 * matching virtual member, so a C# subclass's override runs. The nested DisplayMode type wraps the
 * Java enum of the same name. Its constants are read from Java static fields on each access.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Interop;
using Java.Lang;

namespace Org.Linphone.Mediastream.Video.Capture
{
    /// <summary>
    /// The Register attribute ties this wrapper to the Java class whose name is shown. With
    /// DoNotGenerateAcw set, no separate Java callable wrapper type is produced for this class
    /// itself.
    /// </summary>
    [global::Android.Runtime.Register("org/linphone/mediastream/video/capture/CaptureTextureView", DoNotGenerateAcw=true)]
    public class CaptureTextureView : global::Android.Views.TextureView
    {
        /// <summary>
        /// Holds the per-class JNI lookup table that is shared by every instance. Method and field
        /// IDs are resolved by name and signature through this object, so the strings passed to it
        /// must match the Java declarations exactly.
        /// </summary>
        static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("org/linphone/mediastream/video/capture/CaptureTextureView", typeof (global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView));

        /// <summary>
        /// Gives the JNI class reference of the bound Java class. It is the same handle that
        /// ThresholdClass returns.
        /// </summary>
        internal static new global::System.IntPtr class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        /// <summary>
        /// Hands the shared lookup table to the Java.Interop runtime, which uses it when it
        /// dispatches calls on this instance.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get {
                return _members;
            }
        }

        /// <summary>
        /// Together with ThresholdType below, reports the Java class and the managed type that this
        /// binding stands for. Both are read from _members rather than stored separately.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override global::System.IntPtr ThresholdClass {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override global::System.Type ThresholdType {
            get {
                return _members.ManagedPeerType;
            }
        }

        /// <summary>
        /// The runtime uses this constructor to wrap a Java object that already exists when it
        /// first reaches managed code. It calls no Java constructor; transfer decides whether the
        /// wrapper takes ownership of javaReference.
        /// </summary>
        protected CaptureTextureView (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        /// <summary>
        /// Creates a new Java view through its one-argument Java constructor. The base call starts
        /// the wrapper with no handle, and the body then fills it in.
        /// </summary>
        [global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;)V", "")]
        public unsafe CaptureTextureView (global::Android.Content.Context? context) : base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
        {
            // If a handle is already present, the Java object exists and is being bound to this
            // managed instance, so creating a second Java object here would be wrong.
            if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero)
                return;

            try {
                // The argument buffer is allocated on the stack and lives only for this
                // constructor call. A null context becomes IntPtr.Zero, which Java receives as
                // null.
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
                __args [0] = new global::Java.Interop.JniArgumentValue ((context == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
                // Obtains a Java object for the runtime type of this, which may be a managed
                // subclass, and not only for CaptureTextureView itself.
                var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", ((object) this).GetType (), __args);
                // Binds the new Java object to this wrapper before construction finishes.
                // TransferLocalRef means the wrapper takes over the local reference, and the
                // caller no longer deletes it.
                SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
                // Completes the Java constructor call with the same signature and arguments that
                // StartCreateInstance received. The two signature strings must stay identical.
                _members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
            } finally {
                // Keeps the context wrapper reachable until the JNI calls are done, so its Java
                // handle, captured as a raw IntPtr above, is not released in the middle of the
                // call.
                global::System.GC.KeepAlive (context);
            }
        }

        /// <summary>
        /// Two-argument form that matches the Java constructor used when a view is inflated from a
        /// layout with attributes. Either argument may be null and is passed as a JNI null.
        /// </summary>
        [global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
        public unsafe CaptureTextureView (global::Android.Content.Context? context, global::Android.Util.IAttributeSet? attrs) : base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
        {
            // Same guard as the one-argument constructor: an instance that is already bound skips
            // creating a Java object.
            if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero)
                return;

            try {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
                __args [0] = new global::Java.Interop.JniArgumentValue ((context == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
                __args [1] = new global::Java.Interop.JniArgumentValue ((attrs == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
                var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", ((object) this).GetType (), __args);
                SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", this, __args);
            } finally {
                // Both wrappers must stay alive past the JNI calls because only their raw handles
                // were stored in __args.
                global::System.GC.KeepAlive (context);
                global::System.GC.KeepAlive (attrs);
            }
        }

        /// <summary>
        /// Three-argument form that also passes a default style value through unchanged as a Java
        /// int.
        /// </summary>
        [global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
        public unsafe CaptureTextureView (global::Android.Content.Context? context, global::Android.Util.IAttributeSet? attrs, int defStyle) : base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
        {
            if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero)
                return;

            try {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
                __args [0] = new global::Java.Interop.JniArgumentValue ((context == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
                __args [1] = new global::Java.Interop.JniArgumentValue ((attrs == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
                // defStyle is a plain int, so it needs no handle conversion and no KeepAlive in
                // the finally block.
                __args [2] = new global::Java.Interop.JniArgumentValue (defStyle);
                var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;I)V", ((object) this).GetType (), __args);
                SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;I)V", this, __args);
            } finally {
                global::System.GC.KeepAlive (context);
                global::System.GC.KeepAlive (attrs);
            }
        }

        /// <summary>
        /// Caches the JNI callback delegate for getActualDisplayMode. It stays null until the
        /// runtime first asks for the handler.
        /// </summary>
        static Delegate? cb_getActualDisplayMode;
#pragma warning disable 0169
        /// <summary>
        /// This is the connector method named in the Register attribute of ActualDisplayMode. It
        /// creates the delegate on first use and returns the cached one afterwards.
        /// </summary>
        static Delegate GetGetActualDisplayModeHandler ()
        {
            if (cb_getActualDisplayMode == null)
                cb_getActualDisplayMode = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetActualDisplayMode);
            return cb_getActualDisplayMode;
        }

        /// <summary>
        /// Entry point for a call from Java. jnienv and native__this are the raw JNI environment
        /// and receiver, and the return value is a JNI object handle.
        /// </summary>
        static global::System.IntPtr n_GetActualDisplayMode (global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            // Finds or creates the managed wrapper for the Java receiver. DoNotTransfer leaves
            // ownership of native__this with the caller.
            var __this = global::Java.Lang.Object.GetObject<global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
            // Reads the virtual property, so a managed override answers the call. ToLocalJniHandle
            // hands Java a fresh local reference, and a null result becomes a null handle.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.ActualDisplayMode);
        }
#pragma warning restore 0169

        /// <summary>
        /// The getPreviewRectF callback follows the same lazily cached delegate pattern as the
        /// display-mode callback.
        /// </summary>
        static Delegate? cb_getPreviewRectF;
#pragma warning disable 0169
        static Delegate GetGetPreviewRectFHandler ()
        {
            if (cb_getPreviewRectF == null)
                cb_getPreviewRectF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetPreviewRectF);
            return cb_getPreviewRectF;
        }

        static global::System.IntPtr n_GetPreviewRectF (global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.PreviewRectF);
        }
#pragma warning restore 0169

        /// <summary>
        /// The getPreviewVideoSize callback uses the same cached delegate pattern, returning an
        /// android.util.Size handle.
        /// </summary>
        static Delegate? cb_getPreviewVideoSize;
#pragma warning disable 0169
        static Delegate GetGetPreviewVideoSizeHandler ()
        {
            if (cb_getPreviewVideoSize == null)
                cb_getPreviewVideoSize = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetPreviewVideoSize);
            return cb_getPreviewVideoSize;
        }

        static global::System.IntPtr n_GetPreviewVideoSize (global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.PreviewVideoSize);
        }
#pragma warning restore 0169

        static Delegate? cb_rotateToMatchDisplayOrientation_I;
#pragma warning disable 0169
        /// <summary>
        /// Builds a delegate whose marshal type takes one extra int argument and returns void,
        /// matching the Java signature (I)V.
        /// </summary>
        static Delegate GetRotateToMatchDisplayOrientation_IHandler ()
        {
            if (cb_rotateToMatchDisplayOrientation_I == null)
                cb_rotateToMatchDisplayOrientation_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_RotateToMatchDisplayOrientation_I);
            return cb_rotateToMatchDisplayOrientation_I;
        }

        /// <summary>
        /// The rotation int arrives as a plain JNI value and is passed on unchanged to the virtual
        /// method.
        /// </summary>
        static void n_RotateToMatchDisplayOrientation_I (global::System.IntPtr jnienv, global::System.IntPtr native__this, int rotation)
        {
            var __this = global::Java.Lang.Object.GetObject<global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
            __this.RotateToMatchDisplayOrientation (rotation);
        }
#pragma warning restore 0169

        static Delegate? cb_setAspectRatio_II;
#pragma warning disable 0169
        /// <summary>
        /// Delegate for setAspectRatio, whose marshal type takes two int arguments and returns
        /// void, matching the Java signature (II)V.
        /// </summary>
        static Delegate GetSetAspectRatio_IIHandler ()
        {
            if (cb_setAspectRatio_II == null)
                cb_setAspectRatio_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_V) n_SetAspectRatio_II);
            return cb_setAspectRatio_II;
        }

        /// <summary>
        /// Forwards width and height to the virtual SetAspectRatio in the same order Java supplied
        /// them.
        /// </summary>
        static void n_SetAspectRatio_II (global::System.IntPtr jnienv, global::System.IntPtr native__this, int width, int height)
        {
            var __this = global::Java.Lang.Object.GetObject<global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
            __this.SetAspectRatio (width, height);
        }
#pragma warning restore 0169

        /// <summary>
        /// Returns the mode the Java view reports as actually in effect, which may be null.
        /// </summary>
        public unsafe virtual global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode? ActualDisplayMode {
            // Metadata.xml XPath method reference: path="/api/package[@name='org.linphone.mediastream.video.capture']/class[@name='CaptureTextureView']/method[@name='getActualDisplayMode' and count(parameter)=0]"
            [global::Android.Runtime.Register ("getActualDisplayMode", "()Lorg/linphone/mediastream/video/capture/CaptureTextureView$DisplayMode;", "GetGetActualDisplayModeHandler")]
            get {
                const string __id = "getActualDisplayMode.()Lorg/linphone/mediastream/video/capture/CaptureTextureView$DisplayMode;";
                // This is a virtual JNI call, so if the Java object belongs to a subclass, that
                // subclass's getActualDisplayMode runs.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                // The wrapper takes ownership of the returned local reference. A null Java result
                // gives a null wrapper.
                return global::Java.Lang.Object.GetObject<global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Returns the preview rectangle as an Android RectF. It uses the same invoke-then-wrap
        /// pattern as ActualDisplayMode.
        /// </summary>
        public unsafe virtual global::Android.Graphics.RectF? PreviewRectF {
            // Metadata.xml XPath method reference: path="/api/package[@name='org.linphone.mediastream.video.capture']/class[@name='CaptureTextureView']/method[@name='getPreviewRectF' and count(parameter)=0]"
            [global::Android.Runtime.Register ("getPreviewRectF", "()Landroid/graphics/RectF;", "GetGetPreviewRectFHandler")]
            get {
                const string __id = "getPreviewRectF.()Landroid/graphics/RectF;";
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                return global::Java.Lang.Object.GetObject<global::Android.Graphics.RectF> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Returns the preview video size reported by the Java view as an android.util.Size.
        /// </summary>
        public unsafe virtual global::Android.Util.Size? PreviewVideoSize {
            // Metadata.xml XPath method reference: path="/api/package[@name='org.linphone.mediastream.video.capture']/class[@name='CaptureTextureView']/method[@name='getPreviewVideoSize' and count(parameter)=0]"
            [global::Android.Runtime.Register ("getPreviewVideoSize", "()Landroid/util/Size;", "GetGetPreviewVideoSizeHandler")]
            get {
                const string __id = "getPreviewVideoSize.()Landroid/util/Size;";
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                return global::Java.Lang.Object.GetObject<global::Android.Util.Size> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='org.linphone.mediastream.video.capture']/class[@name='CaptureTextureView']/method[@name='rotateToMatchDisplayOrientation' and count(parameter)=1 and parameter[1][@type='int']]"
        [global::Android.Runtime.Register ("rotateToMatchDisplayOrientation", "(I)V", "GetRotateToMatchDisplayOrientation_IHandler")]
        public unsafe virtual void RotateToMatchDisplayOrientation (int rotation)
        {
            // The id string joins the Java method name to its JNI signature. _members uses it to
            // look up and cache the method ID.
            const string __id = "rotateToMatchDisplayOrientation.(I)V";
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (rotation);
            // Invokes the Java method virtually and discards nothing, since the Java method
            // returns void.
            _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='org.linphone.mediastream.video.capture']/class[@name='CaptureTextureView']/method[@name='setAspectRatio' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
        [global::Android.Runtime.Register ("setAspectRatio", "(II)V", "GetSetAspectRatio_IIHandler")]
        public unsafe virtual void SetAspectRatio (int width, int height)
        {
            const string __id = "setAspectRatio.(II)V";
            // Arguments are laid out in Java parameter order: width first, then height.
            JniArgumentValue* __args = stackalloc JniArgumentValue [2];
            __args [0] = new JniArgumentValue (width);
            __args [1] = new JniArgumentValue (height);
            _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
        }

        /// <summary>
        /// Mirrors the Java boolean field mAlignTopRight. Each get or set is a direct JNI field
        /// access, with no caching on the managed side.
        /// </summary>
        [global::Android.Runtime.Register ("mAlignTopRight")]
        protected bool MAlignTopRight {
            get {
                // The ".Z" suffix is the JNI type code for boolean. A wrong code would make the
                // field lookup fail.
                return _members.InstanceFields.GetBooleanValue ("mAlignTopRight.Z", this);
            }
            set {
                _members.InstanceFields.SetValue ("mAlignTopRight.Z", this, value);
            }
        }

        /// <summary>
        /// Mirrors the Java field mDisplayMode, which holds a DisplayMode enum reference.
        /// </summary>
        [global::Android.Runtime.Register ("mDisplayMode")]
        protected global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode? MDisplayMode {
            get {
                // Reads the field's object reference and wraps it, taking over the local reference
                // that the read returns.
                return global::Java.Lang.Object.GetObject<global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode> (_members.InstanceFields.GetObjectValue ("mDisplayMode.Lorg/linphone/mediastream/video/capture/CaptureTextureView$DisplayMode;", this).Handle, JniHandleOwnership.TransferLocalRef);
            }
            set {
                // Makes a local JNI reference for the value being stored. A null value yields a
                // zero handle, so the Java field is set to null.
                var __v = JNIEnv.ToLocalJniHandle (value);
                try {
                    _members.InstanceFields.SetValue ("mDisplayMode.Lorg/linphone/mediastream/video/capture/CaptureTextureView$DisplayMode;", this, new JniObjectReference (__v));
                } finally {
                    // The Java field keeps its own reference once it is set, so the temporary
                    // local reference is deleted here, even when SetValue throws.
                    JNIEnv.DeleteLocalRef (__v);
                }
            }
        }

        // Metadata.xml XPath class reference: path="/api/package[@name='org.linphone.mediastream.video.capture']/class[@name='CaptureTextureView.DisplayMode']"
        [global::Android.Runtime.Register ("org/linphone/mediastream/video/capture/CaptureTextureView$DisplayMode", DoNotGenerateAcw=true)]
        public sealed class DisplayMode : global::Java.Lang.Enum
        {

            /// <summary>
            /// Separate lookup table for the nested Java enum class. It shadows the outer _members
            /// inside DisplayMode.
            /// </summary>
            static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("org/linphone/mediastream/video/capture/CaptureTextureView$DisplayMode", typeof (global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode));

            // Metadata.xml XPath field reference: path="/api/package[@name='org.linphone.mediastream.video.capture']/class[@name='CaptureTextureView']/class[@name='CaptureTextureView.DisplayMode']/field[@name='BLACK_BARS']"
            [Register ("BLACK_BARS")]
            public static global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode BlackBars {
                // Each access reads the Java static field again and wraps the result. No
                // managed-side copy of the constant is kept.
                get {
                    const string __id = "BLACK_BARS.Lorg/linphone/mediastream/video/capture/CaptureTextureView$DisplayMode;";

                    // The id names the BLACK_BARS static field together with its enum type
                    // signature.
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            // Metadata.xml XPath field reference: path="/api/package[@name='org.linphone.mediastream.video.capture']/class[@name='CaptureTextureView']/class[@name='CaptureTextureView.DisplayMode']/field[@name='HYBRID']"
            [Register ("HYBRID")]
            public static global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode Hybrid {
                // Same read-and-wrap pattern, applied to the HYBRID constant.
                get {
                    const string __id = "HYBRID.Lorg/linphone/mediastream/video/capture/CaptureTextureView$DisplayMode;";

                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            // Metadata.xml XPath field reference: path="/api/package[@name='org.linphone.mediastream.video.capture']/class[@name='CaptureTextureView']/class[@name='CaptureTextureView.DisplayMode']/field[@name='OCCUPY_ALL_SPACE']"
            [Register ("OCCUPY_ALL_SPACE")]
            public static global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode OccupyAllSpace {
                // Same read-and-wrap pattern, applied to the OCCUPY_ALL_SPACE constant.
                get {
                    const string __id = "OCCUPY_ALL_SPACE.Lorg/linphone/mediastream/video/capture/CaptureTextureView$DisplayMode;";

                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            /// <summary>
            /// JNI class reference of the nested enum class, taken from the enum's own lookup
            /// table.
            /// </summary>
            internal static new global::System.IntPtr class_ref { get { return _members.JniPeerType.PeerReference.Handle; } }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers { get { return _members; } }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.IntPtr ThresholdClass { get { return _members.JniPeerType.PeerReference.Handle; } }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType { get { return _members.ManagedPeerType; } }

            /// <summary>
            /// Internal, so only the runtime can create wrappers, and only around Java enum
            /// constants that already exist. C# code cannot make new enum values.
            /// </summary>
            internal DisplayMode (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

            // Metadata.xml XPath method reference: path="/api/package[@name='org.linphone.mediastream.video.capture']/class[@name='CaptureTextureView']/class[@name='CaptureTextureView.DisplayMode']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
            [Register ("valueOf", "(Ljava/lang/String;)Lorg/linphone/mediastream/video/capture/CaptureTextureView$DisplayMode;", "")]
            public static unsafe global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode ValueOf (string? name)
            {
                // Converts the managed string into a new Java string local reference, which must
                // be freed once the call returns.
                var native_name = JNIEnv.NewString (name);

                try {
                    var __args = stackalloc JniArgumentValue [1];
                    __args [0] = new JniArgumentValue (native_name);
                    // Calls the static Java valueOf. A name that matches no constant makes the
                    // Java side throw instead of returning null.
                    var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lorg/linphone/mediastream/video/capture/CaptureTextureView$DisplayMode;", __args);
                    // For a known name, for example "HYBRID", the returned constant reference is
                    // wrapped with ownership transferred, just as the Hybrid property wraps its
                    // value.
                    return global::Java.Lang.Object.GetObject<global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                    // Deletes the temporary Java string whether valueOf succeeded or threw.
                    JNIEnv.DeleteLocalRef (native_name);
                }
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='org.linphone.mediastream.video.capture']/class[@name='CaptureTextureView']/class[@name='CaptureTextureView.DisplayMode']/method[@name='values' and count(parameter)=0]"
            [Register ("values", "()[Lorg/linphone/mediastream/video/capture/CaptureTextureView$DisplayMode;", "")]
            public static unsafe global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode[] Values ()
            {
                // Calls the Java enum's static values method, which returns its constants in
                // declaration order.
                const string __id = "values.()[Lorg/linphone/mediastream/video/capture/CaptureTextureView$DisplayMode;";
                try {
                    // The call takes no arguments, so null is passed instead of an argument
                    // buffer.
                    var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
                    // Copies the returned Java array into a managed DisplayMode array and takes
                    // over the array's local reference.
                    return (global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Org.Linphone.Mediastream.Video.Capture.CaptureTextureView.DisplayMode));
                } finally {
                }
            }
        }
    }
}
