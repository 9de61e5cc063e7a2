/*
 * Returns the absolute path of the public Downloads folder on shared external storage, using the
 * static Android Environment API.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using System;
using Android.Net;
using Android.Graphics;
using static Android.Provider.MediaStore.Audio;
using LinphoneXamarin.Entities;

namespace LinphoneXamarin.Android
{
    class Utilities
    {
        public static String getExternalStoragePath()
        {
            return global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads).AbsolutePath;
        }
    }
}
