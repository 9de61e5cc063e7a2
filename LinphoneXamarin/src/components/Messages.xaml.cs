/*
 * Registers itself as MessagesService's conversation listener while shown and rebuilds its list
 * from getMessages on every callback that concerns it. Sending only hands the text to the service;
 * the list changes through updateMessages alone, which OnAppearing and each listener callback
 * call. Every refresh also drops the long-press marks and hides Delete.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Acr.UserDialogs;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components
{
    /// <summary>
    /// One conversation: its messages, oldest first, and an entry to write the next one. Received
    /// messages are marked read while the page is shown; messages marked by a long press can be
    /// deleted.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Messages : ContentPage, MYImMessagesListener
    {
        /// <summary>
        /// The other side's user name or number; incoming messages are matched against it.
        /// </summary>
        private readonly string destination;
        private readonly ChatType chatType;
        private readonly HashSet<string> markedMessages = new HashSet<string>();

        public ICommand markMessageCommand { get; private set; }

        public Messages(string destination, string title, ChatType chatType)
        {
            this.destination = destination;
            this.chatType = chatType;
            markMessageCommand = new Command<string>(onMessageMarked);
            InitializeComponent();
            Title = title;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Replaces any earlier listener; OnDisappearing clears it only while it is still this
            // page, so a page shown later keeps its own.
            MessagesService.Instance.conversationListener = this;
            // Received messages count as read as soon as the page shows.
            MessagesService.Instance.markAsRead(destination);
            updateMessages();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (MessagesService.Instance.conversationListener == this)
                MessagesService.Instance.conversationListener = null;
        }

        private void updateMessages()
        {
            List<MyMessage> messages = MessagesService.Instance.getMessages(destination);
            markedMessages.Clear();
            deleteBtn.IsVisible = false;
            messagesList.ItemsSource = messages;
            // Scroll without animation to the newest, last item; an empty list has nothing to
            // scroll to.
            if (messages.Count > 0)
                messagesList.ScrollTo(messages[messages.Count - 1], ScrollToPosition.End, false);
        }

        private void onSendClicked(object sender, EventArgs e)
        {
            string text = messageEntry.Text;
            // Whitespace-only text is ignored and left in the entry; otherwise the entry is
            // emptied before the send, so a failed send does not restore it.
            if (string.IsNullOrWhiteSpace(text))
                return;
            messageEntry.Text = "";
            MessagesService.Instance.sendMessage(destination, chatType, text);
        }

        /// <summary>
        /// A long press marks a message, a second one unmarks it; Delete shows while any is marked.
        /// </summary>
        private void onMessageMarked(string messageId)
        {
            // Remove returns false when the id was not marked, so this one step toggles it.
            if (!markedMessages.Remove(messageId))
                markedMessages.Add(messageId);
            deleteBtn.IsVisible = markedMessages.Count > 0;
        }

        private async void onDeleteClicked(object sender, EventArgs e)
        {
            bool answer = await UserDialogs.Instance.ConfirmAsync("Are you sure you want to delete the selected messages?", "", (string)Application.Current.Resources["yes"], (string)Application.Current.Resources["no"]);
            if (answer)
                MessagesService.Instance.deleteMessages(destination, new List<string>(markedMessages));
        }

        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "Messages");
        }

        public void onMessageRecieved(MyMessage myMessage, MySendRequestHelper.Destination d)
        {
            // Messages for other conversations are ignored; one for this conversation is marked
            // read at once because it is on screen.
            if (d.destination != destination)
                return;
            MessagesService.Instance.markAsRead(destination);
            updateMessages();
        }

        public void onMessageChanged(string myMessageId, bool isRead, string newText)
        {
            // The id, read flag and text are not used; the whole list is fetched again.
            updateMessages();
        }

        public void onMessagesRead()
        {
            updateMessages();
        }

        public void onMessageIdRecieved(string messageId)
        {
            updateMessages();
        }

        public void onMessageSendErr(InfoErr err)
        {
            addLog("onMessageSendErr " + err);
            UserDialogs.Instance.Alert("The message was not sent");
        }

        public void onMessageDeleted()
        {
            updateMessages();
        }
    }
}
