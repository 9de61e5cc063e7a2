// Stand-in for the Java VM bridge of Mono.Android (Java.Lang, Java.IO, Java.Interop, Android.Runtime).
// There is no Java VM here: handles stay zero, JNI calls do nothing and return defaults. It only lets the
// VoIP library's two binding classes compile and be constructed.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { Handle = handle; }

        public IntPtr Handle { get; private set; }
        /// <summary>
        /// Gives a Class named after the managed type's full name, whereas in Mono.Android, Class
        /// asks the Java VM for the peer's Java class.
        /// </summary>
        public Class Class => new Class(GetType().FullName);
        public virtual Java.Interop.JniPeerMembers JniPeerMembers => null;
        protected virtual IntPtr ThresholdClass => IntPtr.Zero;
        protected virtual Type ThresholdType => GetType();

        protected void SetHandle(IntPtr value, Android.Runtime.JniHandleOwnership transfer) { Handle = value; }

        /// <summary>
        /// Always null here, whatever the handle, whereas in Mono.Android this returns the managed
        /// peer for a non-zero handle.
        /// </summary>
        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, Android.Runtime.JniHandleOwnership transfer) where T : class, Android.Runtime.IJavaObject => null;
        public static T GetObject<T>(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) where T : class, Android.Runtime.IJavaObject => null;
    }

    public sealed class Class : Object
    {
        public Class(string name) { Name = name; }
        public string Name { get; }
    }

    public abstract class Enum : Object
    {
        protected Enum(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
    }
}

namespace Java.Interop
{
    public interface IJavaPeerable { }

    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle) { Handle = handle; }
        public IntPtr Handle { get; }
    }

    public struct JniArgumentValue
    {
        public JniArgumentValue(bool value) { }
        public JniArgumentValue(int value) { }
        public JniArgumentValue(long value) { }
        public JniArgumentValue(IntPtr value) { }
    }

    public class JniType
    {
        public JniObjectReference PeerReference => default;
    }

    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType) { ManagedPeerType = managedPeerType; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType { get; } = new JniType();
        public JniInstanceMethods InstanceMethods { get; } = new JniInstanceMethods();
        public JniInstanceFields InstanceFields { get; } = new JniInstanceFields();
        public JniStaticMethods StaticMethods { get; } = new JniStaticMethods();
        public JniStaticFields StaticFields { get; } = new JniStaticFields();
    }

    public unsafe class JniInstanceMethods
    {
        /// <summary>
        /// Returns a zero reference and creates nothing, whereas in Mono.Android this creates the
        /// Java instance and returns its reference.
        /// </summary>
        public JniObjectReference StartCreateInstance(string signature, Type declaringType, JniArgumentValue* args) => default;
        public void FinishCreateInstance(string signature, IJavaPeerable self, JniArgumentValue* args) { }
        public void InvokeVirtualVoidMethod(string signature, IJavaPeerable self, JniArgumentValue* args) { }
        public bool InvokeVirtualBooleanMethod(string signature, IJavaPeerable self, JniArgumentValue* args) => false;
        public JniObjectReference InvokeVirtualObjectMethod(string signature, IJavaPeerable self, JniArgumentValue* args) => default;
    }

    public class JniInstanceFields
    {
        public bool GetBooleanValue(string signature, IJavaPeerable self) => false;
        public JniObjectReference GetObjectValue(string signature, IJavaPeerable self) => default;
        public void SetValue(string signature, IJavaPeerable self, bool value) { }
        public void SetValue(string signature, IJavaPeerable self, JniObjectReference value) { }
    }

    public unsafe class JniStaticMethods
    {
        public void InvokeVoidMethod(string signature, JniArgumentValue* args) { }
        public JniObjectReference InvokeObjectMethod(string signature, JniArgumentValue* args) => default;
    }

    public class JniStaticFields
    {
        public JniObjectReference GetObjectValue(string signature) => default;
    }
}

namespace Android.Runtime
{
    public interface IJavaObject
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1 }

    public class XAPeerMembers : Java.Interop.JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
    }

    public static class JNIEnv
    {
        public static IntPtr NewString(string text) => IntPtr.Zero;
        public static string GetString(IntPtr handle, JniHandleOwnership transfer) => null;
        public static IntPtr NewArray(string[] array) => IntPtr.Zero;
        public static Array GetArray(IntPtr handle, JniHandleOwnership transfer, Type elementType) => null;
        /// <summary>
        /// Hands back the object's own handle, which stays zero unless set, whereas Mono.Android
        /// makes a new local reference.
        /// </summary>
        public static IntPtr ToLocalJniHandle(IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;
        public static void DeleteLocalRef(IntPtr handle) { }
    }

    public static class JNINativeWrapper
    {
        /// <summary>
        /// Returns the delegate unwrapped, whereas in Mono.Android it is wrapped so that managed
        /// exceptions are marshalled across JNI.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public class JavaList<T> : List<T>
    {
        public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => null;
        public static IntPtr ToLocalJniHandle(IList<T> items) => IntPtr.Zero;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { }
        public RegisterAttribute(string name, string signature, string connector) { }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}
