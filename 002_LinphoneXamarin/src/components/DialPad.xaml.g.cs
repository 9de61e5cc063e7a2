#pragma warning disable CS0105
using System.Net.Http;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LinphoneXamarin;
using LinphoneXamarin.DD;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Pages;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using Plugin.Messaging;
using Xamarin.Forms.StyleSheets;
using LinphoneXamarin.components.userControllers;
using LinphoneXamarin.Pages.registration;
#pragma warning restore CS0105

namespace LinphoneXamarin.components {
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("C:\\Atouch\\LinphoneXamarin\\LinphoneXamarin\\components\\DialPad.xaml")]
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DialPad : global::Xamarin.Forms.ContentPage {
        
        private global::Xamarin.Forms.StackLayout stack_layout;
        private global::Xamarin.Forms.Entry inumber;
        private global::Xamarin.Forms.Label number;
        private global::Xamarin.Forms.Button clearBtn;
        private global::LinphoneXamarin.components.userControllers.CallListView _CallListView;
        private global::LinphoneXamarin.components.userControllers.MySearch search;
        private global::Xamarin.Forms.Grid controlGrid;
        private global::Xamarin.Forms.Button zeroBtn;
        private global::Xamarin.Forms.Button dialPadBtn;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(DialPad));
            stack_layout = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stack_layout");
            inumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "inumber");
            number = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "number");
            clearBtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "clearBtn");
            _CallListView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::LinphoneXamarin.components.userControllers.CallListView>(this, "_CallListView");
            search = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::LinphoneXamarin.components.userControllers.MySearch>(this, "search");
            controlGrid = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "controlGrid");
            zeroBtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "zeroBtn");
            dialPadBtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "dialPadBtn");
        }
    }
}
