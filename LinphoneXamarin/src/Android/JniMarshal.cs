using System;

// The marshalling delegates the Java binding classes (AndroidPlatformHelper, CaptureTextureView) register
// for Java-to-managed calls. The Android build generates them; the letters are JNI types: P pointer,
// I int, J long, L object reference, Z boolean, V void (after the underscore: the return type).
delegate IntPtr _JniMarshal_PP_L(IntPtr jnienv, IntPtr klass);
delegate void _JniMarshal_PP_V(IntPtr jnienv, IntPtr klass);
delegate bool _JniMarshal_PP_Z(IntPtr jnienv, IntPtr klass);
delegate void _JniMarshal_PPI_V(IntPtr jnienv, IntPtr klass, int p0);
delegate void _JniMarshal_PPII_V(IntPtr jnienv, IntPtr klass, int p0, int p1);
delegate void _JniMarshal_PPIL_V(IntPtr jnienv, IntPtr klass, int p0, IntPtr p1);
delegate void _JniMarshal_PPJL_V(IntPtr jnienv, IntPtr klass, long p0, IntPtr p1);
delegate void _JniMarshal_PPL_V(IntPtr jnienv, IntPtr klass, IntPtr p0);
delegate void _JniMarshal_PPZ_V(IntPtr jnienv, IntPtr klass, bool p0);
