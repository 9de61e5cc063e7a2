/*
 * Shows the user's chats filtered by one chat type, and lets them switch the type, open a chat or
 * delete one. The constructor wires taps on the type labels to onChatTypeChanged. That method
 * restyles the labels, sets the header text and icon from application resources, stores the type
 * and calls updateChatList. updateChatList fetches the chats for the stored chatType from
 * MessagesService, formats each one for display and binds them to chatList. The service's listener
 * callbacks also call updateChatList, so chatType is state shared by the filter menu and every
 * refresh.
 */
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs; // Acr.UserDialogs is a pluging that allow us to represent a prompt message along with question
using Android.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static LinphoneXamarin.Util.MySendRequestHelper;

namespace LinphoneXamarin.components.userControllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatComponent : ContentView,MYImMessagesListener
    {
        /// <summary>
        /// Replaced by a new collection from the service on each refresh, and chatList.ItemsSource
        /// is pointed at that new instance each time.
        /// </summary>
        public ObservableCollection<MyChat> allChats;

        /// <summary>
        /// Receives whether the search field is empty, and hides the chat list while search text is
        /// present.
        /// </summary>
        public ICommand searchFieldNotEmptyCommand { get;private set; }


        /// <summary>
        /// The current filter. It is read again whenever a service callback refreshes the list, so
        /// the last choice persists across incoming events.
        /// </summary>
        public ChatType chatType { get; set; }
        public ChatComponent()
        {
            addLog("ChatComponent()");
            InitializeComponent();
       
            searchFieldNotEmptyCommand = new Command<bool>(onSearchFieldChanged);
            // Registers this view as the chat-list listener on the shared service, so every
            // incoming, changed, read or deleted message triggers updateChatList.
            MessagesService.Instance.chatListListener = this;
            chatType = ChatType.All;
            // This comes after searchFieldNotEmptyCommand is assigned, because that property
            // raises no change notification and bindings must find the command when they first
            // resolve.
            this.BindingContext = this;
            // Tapping the header label toggles the drop-down list of chat types.
            selectedChatTypeLbl.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    chatTypeList.IsVisible = !chatTypeList.IsVisible;
                })
            });
            all.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    onChatTypeChanged(ChatType.All);})
            });
            sms.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    onChatTypeChanged(ChatType.SMS);

                })
            });
            web.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    onChatTypeChanged(ChatType.WEB);

                })
            });
            whatsapp.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    onChatTypeChanged(ChatType.WHATSAPP);

                })
            });
            im.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    onChatTypeChanged(ChatType.IM);

                })
            });
            // This first call fills the list and marks "All" as bold. Without it, the list stays
            // empty until a service callback fires.
            onChatTypeChanged(ChatType.All);

        }
        private void onChatTypeChanged(ChatType chatType)
        {
            chatTypeList.IsVisible = false;
           this.chatType= chatType;
            // Every option is cleared first, so that only the chosen one ends up bold after the
            // switch.
            all.FontAttributes = FontAttributes.None;
            sms.FontAttributes = FontAttributes.None;
            web.FontAttributes = FontAttributes.None;
            whatsapp.FontAttributes = FontAttributes.None;
            im.FontAttributes = FontAttributes.None;
            // A ChatType not matched here leaves the header text and icon as they were, but the
            // list is still refreshed.
            switch (chatType)
            {
                case ChatType.SMS:
                    {
                        selectedChatTypeLbl.Text = (string)Application.Current.Resources["sms"];
                        selectedChatTypeIcon.Source = MyEnumHelper.Instance.getIconFromChatType(chatType);
                        sms.FontAttributes = FontAttributes.Bold;
                        break;
                    }
                case ChatType.IM:
                    {
                        selectedChatTypeLbl.Text = (string)Application.Current.Resources["chat"];
                        selectedChatTypeIcon.Source = MyEnumHelper.Instance.getIconFromChatType(chatType);
                        im.FontAttributes = FontAttributes.Bold;
                        break;
                    }
                case ChatType.WEB:
                    {
                        selectedChatTypeLbl.Text = (string)Application.Current.Resources["webchat"];
                        selectedChatTypeIcon.Source = MyEnumHelper.Instance.getIconFromChatType(chatType);
                        web.FontAttributes = FontAttributes.Bold;
                        break;
                    }
                case ChatType.WHATSAPP:
                    {
                        
                        selectedChatTypeLbl.Text = (string)Application.Current.Resources["whatsapp"];
                        selectedChatTypeIcon.Source = MyEnumHelper.Instance.getIconFromChatType(chatType);
                        whatsapp.FontAttributes = FontAttributes.Bold;
                        break;
                    }
                case ChatType.All:
                    {
                        selectedChatTypeLbl.Text = (string)Application.Current.Resources["all_messages"];
                        selectedChatTypeIcon.Source = MyEnumHelper.Instance.getIconFromChatType(chatType);
                        all.FontAttributes = FontAttributes.Bold;
                        break;
                    }


            }
            updateChatList();
        }
        private void addLog(string message) {
            MyFileSystem.Instance.writeDebug(message, "MyChatsPage");
            Console.WriteLine("dev01: "+ message);
        }
        private void updateChatList()
        {

            allChats = MessagesService.Instance.getAllChats(chatType);
            // An empty result shows the add-chat placeholder in place of the list.
            if (allChats.Count == 0)
            {
                AddChatContainer.IsVisible = true;
                chatList.IsVisible = false;
            }
            else
            {
                AddChatContainer.IsVisible = false;
                chatList.IsVisible = true;
                TimeHelper th = TimeHelper.Instance;
                foreach (var chat in allChats)
                {
                    // A null text is turned into an empty string, so the Length check below cannot
                    // throw.
                    if (chat.lastMessageText == null)
                        chat.lastMessageText = "";
                    //https://stackoverflow.com/questions/28440001/converting-unix-timestamp-to-system-datetime-via-universal-time-gives-incorrect
                    chat.formattedTime = getChatFormattedDate(th, chat.lastMessageTime);
                    // Previews longer than 12 characters are cut. For example, "Hello there
                    // friend" (18 characters) becomes "Hello there ...", while a 12-character text
                    // is kept whole.
                    if (chat.lastMessageText.Length > 12)
                        chat.lastMessageText = chat.lastMessageText.Substring(0, 12) + "...";
                    // Drives whether the unread badge is shown; a count of zero hides it.
                    chat.isUnRedMessagesVisible = chat.unRedMessages > 0;

                }
                // The formatted items are assigned as both binding context and items source, so
                // the list shows the adjusted fields.
                chatList.BindingContext = allChats;
                chatList.ItemsSource = allChats;
            }
        }
        private string getChatFormattedDate(TimeHelper th, long lastMessageTime) {
            // lastMessageTime is taken as Unix time, converted by TimeHelper, then shifted to the
            // device's local zone before it is compared or formatted.
            DateTime localTime = th.FromUnixTime(lastMessageTime).ToLocalTime();
            // A message from today shows only its time in th.timeFormat. An older one shows the
            // culture's short date.
            if (th.isSameDay(localTime, DateTime.Now))
            {
                return localTime.ToString(th.timeFormat);
            }
            else {
                return localTime.ToShortDateString();
            }      
        }
        private void enterChat(object sender, ItemTappedEventArgs e)
        {
                MyChat chat =  e.Item as MyChat;
             // The tapped item supplies the remote destination, name and type for the Messages
             // page; false turns off the push animation.
             Navigation.PushAsync(new Messages(chat.chatRemoteDestination, chat.chatName, chat.chatType), false);
        }
        private async void OnDeleteClicked(object sender, EventArgs e)
        {
            Label deleteButton = (Label)sender;
            // The chat id comes from the CommandParameter of the label's first gesture recognizer,
            // so the XAML must place a TapGestureRecognizer carrying the id first.
            var recognizer = (TapGestureRecognizer)deleteButton.GestureRecognizers[0];
             var chatId = recognizer.CommandParameter.ToString();
            addLog("OnDeleteClicked " + chatId);
            
            bool answer = await UserDialogs.Instance.ConfirmAsync("Are you sure you want to delete this chat?", "",(string)Application.Current.Resources["yes"] ,(string)Application.Current.Resources["no"]);

           
            // The chat is deleted only when the user confirms; choosing "no" does nothing.
            if (answer)
            {
                MessagesService.Instance.deleteChat(chatId);
            }
        }

        private void onSearchFieldChanged(bool isEmpty) {
            // Visibility is changed on the main thread, as Xamarin.Forms requires for UI updates.
            Device.BeginInvokeOnMainThread(() => {

                chatList.IsVisible = isEmpty;
            });
        }
       

        /// <summary>
        /// Each listener callback ignores its arguments and rebuilds the whole list from the
        /// service for the current chatType.
        /// </summary>
        public void onMessageRecieved( MyMessage myMessage, LinphoneXamarin.Util.MySendRequestHelper.Destination d)
        {
            updateChatList();
        }
        public void onMessageIdRecieved(string messageId)
        {
            updateChatList();
        }
        public void onAddChatClicked(object sender, EventArgs e)
        {
           
        }

        public void onMessageSendErr(InfoErr err)
        {
          
        }
        /// <summary>
        /// The id, read flag and new text are not used; the full rebuild picks up the change from
        /// the service.
        /// </summary>
        public void onMessageChanged(string myMessageId, bool isRead, string newText)
        {
            updateChatList();
        }
        public void onMessageDeleted() {
            updateChatList();
        }
        public void onMessagesRead() {
            updateChatList();
        }

    }
}
