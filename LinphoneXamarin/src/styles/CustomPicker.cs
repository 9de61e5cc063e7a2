using Xamarin.Forms;
using Xamarin.Forms.Platform;
using LinphoneXamarin.Util;
using LinphoneXamarin.Entities;

#if __ANDROID__
using Xamarin.Forms.Platform.Android;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidApp = Android.App.Application;
#elif __IOS__
using UIKit;
using CoreGraphics;
#elif WINDOWS_UWP
using Windows.UI.Xaml.Controls;
#endif

namespace LinphoneXamarin.styles
{
    class CustomPicker : Picker
    {
        public CustomPicker() : base()
        {
        }
    }
}
