/*
 * A top-bar view exposes two bindable commands that its host sets: an image tap handler runs the
 * presence command, and a tap gesture on the search element runs the search command. Both go
 * through Execute, which ignores a null command and checks CanExecute first. The constructor binds
 * the view to the service's shared contact view model when one exists, otherwise to a new one.
 */
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components.userControllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopBarComponent : ContentView
    {
        /// <summary>
        /// Has no default value, so the command stays null until bound and tapping does nothing.
        /// </summary>
        public static readonly BindableProperty SelectPresenceCommandProperty = BindableProperty.Create(nameof(SelectPresenceCommand), typeof(ICommand), typeof(TopBarComponent));

        public ICommand SelectPresenceCommand
        {
            get { return (ICommand)GetValue(SelectPresenceCommandProperty); }
            set { SetValue(SelectPresenceCommandProperty, value); }
        }
        public static readonly BindableProperty SearchCommandProperty = BindableProperty.Create(
            nameof(SearchCommand),
            typeof(ICommand),
            typeof(TopBarComponent));

        public ICommand SearchCommand
        {
            get => (ICommand)GetValue(SearchCommandProperty);
            set => SetValue(SearchCommandProperty, value);
        }
        public static void Execute(ICommand command, object val)
        {
            if (command == null)
                return;

            
            // CanExecute is asked with null even though Execute receives val.
            if (command.CanExecute(null))
                command.Execute(val);
        }
        MyContanctVM myContanctVM;
        public TopBarComponent()
        {
            InitializeComponent();
            
            // Reusing the service's instance lets this bar share contact state with other views
            // using it.
            if (FenlerenInfoService.Instance.myContactListener != null)
                myContanctVM = FenlerenInfoService.Instance.myContactListener;
            else
                myContanctVM  = new MyContanctVM();
            BindingContext = myContanctVM;
            // The gesture is attached in code, so each tap on search reaches SearchCommand through
            // OnSearchTapped.
            search.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => OnSearchTapped()),
            });
        }
        public void OnImageTapped(object sender, EventArgs e)
        {
            Execute(SelectPresenceCommand, null);
        }
        public void OnSearchTapped()
        {
            Execute(SearchCommand, null);
        }
    }
}
