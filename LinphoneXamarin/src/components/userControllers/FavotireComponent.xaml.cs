/*
 * Shows the user's favorite contacts and turns taps on an entry into opening its details, a chat,
 * an SMS or WhatsApp conversation, or a call. The constructor sets up the commands, loads the list
 * once, and then registers the view as the favorites listener on ContactService,
 * FenlerenInfoService and ImgService, which call back into onFavListChanged and
 * onPresenceListChanged. Pull-to-refresh sets IsRefreshing and asks for the favorites again. While
 * that flag is set, a favorites change also requests the presence list, and the presence callback
 * clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;

using LinphoneXamarin.Util;
using Contact = LinphoneXamarin.Entities.Contact;
namespace LinphoneXamarin.components.userControllers
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavotireComponent : ContentView, FavListener
    {
        private ContactService contactService;

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                // Raises the change notification so a bound refresh indicator follows the flag; it
                // is also set from the background thread in refresherGurd.
                OnPropertyChanged("IsRefreshing");
            }
        }
        private bool _isRefreshing;
        public ICommand RefreshCommand
        {
            get
            {
                // A new Command instance is built on every read of this property.
                return new Command(() => {
                    IsRefreshing = true;
                    FenlerenInfoService.Instance.getFavorites(false);

                    // Clears IsRefreshing after a fixed five-second wait, so the indicator stops
                    // even if no presence callback ever arrives.
                    new Thread(refresherGurd).Start();
                });
            }
        }
        public ICommand searchFieldNotEmptyCommand { get; private set; }
        
        public ICommand ContactinfoCommand { get; private set; }
        public ICommand MessageCommand { get; private set; }
        public ICommand SMSCommand { get; private set; }
        public ICommand WhatsappCommand { get; private set; }
        public ICommand CallCommand { get; private set; }
        

        public FavotireComponent()
        {
            addLog("FavotireComponent()");
            this.InitializeComponent();
            // Binding to itself lets the XAML reach the commands and IsRefreshing directly.
            this.BindingContext = this;

            contactService = ContactService.Instance;
          
            
            ContactinfoCommand = new Command<string>(onContactInfoPressed);
            MessageCommand = new Command<string[]>(onMessagePressed);
            SMSCommand=new Command<string[]>(onSMSPressed);
            WhatsappCommand = new Command<string[]>(onWhatsappPressed);
            CallCommand=new Command<string[]>(onCallPressed);
            

            // Loads the list before registering as listener, so the view has content even if no
            // service calls back.
            this.onFavListChanged();
            contactService.favListener = this;
            FenlerenInfoService.Instance.favListener=this;
            ImgService.Instance.favListener=this;
            
        }
        ~FavotireComponent()
        {
            addLog("~FavotireComponent()");
        }

        public void refresherGurd()
        {
            Thread.Sleep(5000);
            IsRefreshing = false;
        }
       
        public void onPresenceListChanged()
        {
            addLog("onPresenceListChanged");
            MainThread.BeginInvokeOnMainThread(() => {
                IsRefreshing = false;
            });
        }
        public void onFavListChanged()
        {
            addLog("onFavListChanged");
            // UI elements are touched here and the callbacks can come from service threads, so the
            // work is queued on the main thread.
            MainThread.BeginInvokeOnMainThread(async () => {
                List<Contact> contacts =await contactService.getAllFavAsync();
                // Exactly one of the two is visible: an empty list shows the add-favorite prompt,
                // otherwise the list.
                AddfavoritContainer.IsVisible = contacts.Count ==0;//is empty show favorit must be IsVisible=True
                favList.ItemsSource = contacts;
                favList.IsVisible = contacts.Count != 0; 

            });
            // This runs right after queuing the load, not after it finishes, so a presence request
            // is sent whenever a refresh is in progress.
            if (IsRefreshing)
            {
                FenlerenInfoService.Instance.getPresencelistAsync(false);
            }
        }
       
        private void onContactInfoPressed(string userName)
        {
            Page page = new contactDetail(userName, null);
            Navigation.PushAsync(page,false);
        }
        private void onMessagePressed(string[]names)
        {
            Console.WriteLine("dbg60: "+names[0]);
            Page page = new Messages(names[0], names[1],ChatType.IM);
            Navigation.PushAsync(page,false);
        }
        private void onSMSPressed(string[] names)
        {
            Console.WriteLine("dbg60: " + names[0]);
            // The title combines name and number, e.g. name "X" and number "123" gives "X(123)".
            Page page = new Messages(names[0],names[1]+"("+names[0]+")",ChatType.SMS);
            Navigation.PushAsync(page,false);
        }
        private void onWhatsappPressed(string[] names)
        {
            Console.WriteLine("dbg60: " + names[0]);
            // Unlike SMS, a space separates the name from the number, e.g. "X (123)".
            Page page = new Messages(names[0],names[1]+" ("+names[0]+")",ChatType.WHATSAPP);
            Navigation.PushAsync(page,false);
        }
        private void onCallPressed(string[] names)
        {
            // names[2] becomes true only when it is exactly "True"; any other text, such as
            // "true", gives false. The array needs at least four elements.
            CallService.Instance.callAsync(names[0], names[1], names[2].Equals("True"), names[3], false);
        }

        /// <summary>
        /// Click handler from the XAML; it opens the search page with the default push animation.
        /// </summary>
        private void onAddFavClicked(object sender, EventArgs e)
        {
            Page page = new searchPage();
            Navigation.PushAsync(page);
        }
       
        private void addLog(string message)
        {
            // Each message goes to the debug file under the "FavoritesComponent" tag and also to
            // the console.
            MyFileSystem.Instance.writeDebug(message, "FavoritesComponent");
            Console.WriteLine("dbg5226: " + message);
        }

    }

}
